/*
 * Stores a payment can be validated against: ios or google.
 */
namespace Alsanor.Services.Payment
{
	public enum PaymentValidationStores
	{
		ios,
		google,
	}
}
