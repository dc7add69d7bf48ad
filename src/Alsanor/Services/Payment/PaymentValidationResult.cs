/*
 * Validation outcome: success, failure or error.
 */
namespace Alsanor.Services.Payment
{
	public enum PaymentValidationResult
	{
		Success,
		Failure,
		Error,
	}
}
