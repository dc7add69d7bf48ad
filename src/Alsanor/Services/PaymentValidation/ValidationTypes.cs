/*
 * Enumerates three payment validation outcomes and two store kinds.
 */
namespace Alsanor.Services.PaymentValidation
{
	public enum PaymentValidationResult {Success, Failure, Error}

	public enum PaymentValidationStores {ios, google}
}
