/*
 * Checks a Google Play purchase with the server. ValidateGooglePlayReceipt packs the receipt,
 * signature and tracking data into an SbsOrder. Validate sends that order as a signed POST under
 * the user's payments path for the store, then turns the status code and body into a
 * PaymentValidationResult. The body is read only for 2xx answers.
 */
using System.Collections.Generic;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Extensions;
using Alsanor.Services.Order;

namespace Alsanor.Services.Payment
{
    /// <summary>
    /// Asks the server whether a store receipt is genuine; the answer is the server's alone.
    /// Success only for a 2xx answer whose body says {"valid":true}; Failure for any other 2xx or
    /// 4xx answer; Error when the server failed (5xx). Without an answer the
    /// SbsNetworkingRequestFailedException is thrown, and without credentials an
    /// SbsPaymentValidationException.
    /// </summary>
    public class SbsPaymentValidation
    {
        /// <summary>
        /// {0} is the user id and {1} is the store enum's name: user 42 and google give
        /// /users/42/payments/google.
        /// </summary>
        public const string VALIDATION_PATH_FORMAT = "/users/{0}/payments/{1}";
        private const string VALID_KEY = "valid";

        private readonly SbsCore _core;

        public SbsPaymentValidation(SbsCore core)
        {
            Assert.That(core != null, "SbsPaymentValidation constructor - core cannot be null");
            _core = core;
        }

        public PaymentValidationResult ValidateGooglePlayReceipt(string receipt, string signature, Dictionary<string, string> tracking)
        {
            // Only the receipt is checked; a null tracking map becomes an empty one, so the order
            // always carries one.
            Assert.That(receipt != null, "'receipt' must not be null.");
            return Validate(PaymentValidationStores.google, new SbsOrder {
                receipt = receipt,
                signature = signature,
                tracking = tracking ?? new Dictionary<string, string>()
            });
        }

        private PaymentValidationResult Validate(PaymentValidationStores store, SbsOrder order)
        {
            // This is checked before any request is sent, so nothing goes over the network without
            // credentials.
            if (!_core.AreCredentialsSet())
            {
                throw new SbsPaymentValidationException("Payment validation needs an authenticated user");
            }

            SbsResponse response = _core.Networking.SendRequest(new SbsRequest {
                Method = HttpMethod.POST,
                Path = string.Format(VALIDATION_PATH_FORMAT, _core.Credentials.user_id, store),
                UseSignature = true,
                Body = Json.Serialize(order)
            });

            int status = (int)response.StatusCode;
            // 5xx is tested first: 503 gives Error and 200 with {"valid":true} gives Success,
            // while 200 with {"valid":false}, 302 or 404 give Failure.
            if (status >= 500)
            {
                return PaymentValidationResult.Error;
            }
            if (status >= 200 && status < 300 && IsValid(response.BodyString))
            {
                return PaymentValidationResult.Success;
            }
            return PaymentValidationResult.Failure;
        }

        private static bool IsValid(string body)
        {
            if (string.IsNullOrEmpty(body))
            {
                return false;
            }
            // A missing key, a false value or a body that does not parse all count as invalid, so
            // a malformed answer becomes a Failure rather than an exception.
            try
            {
                SbsDictionary answer = new SbsDictionary(body);
                return answer.HasKey(VALID_KEY) && answer.GetBoolean(VALID_KEY);
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
