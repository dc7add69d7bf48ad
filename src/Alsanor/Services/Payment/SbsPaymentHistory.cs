/*
 * Fetches the signed-in user's purchase history from the server and sorts it into per-platform
 * arrays for iOS, Google and Facebook. GetPaymentHistory builds a signed GET request for the
 * current user, sends it synchronously through the shared core's networking, and parses the
 * "payments" object from the body. GetDetailsOrDefault then turns each platform key into a
 * PaymentDetails array. Parse errors are logged, not thrown, so callers always get a Payments
 * object back, though some of its arrays may be null.
 */
using System;
using Alsanor.Services;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Utilities.Extensions;

namespace Alsanor.Services.Payment
{
    public class SbsPaymentHistory
    {
        /// <summary>
        /// Result container with one array per store; an array stays null when the request or the
        /// outer parse fails.
        /// </summary>
        public class Payments
        {
            public PaymentDetails[] ios {get; set;}
            public PaymentDetails[] google {get; set;}
            public PaymentDetails[] facebook {get; set;}
        }

        public class PaymentDetails
        {
            public string id {get; set;}
            public DateTime date {get; set;}
            public string package {get; set;}
        }

        private const string PAYMENTS_KEY = "payments";
        private const string IOS_KEY = "ios";
        private const string GOOGLE_KEY = "google";
        private const string FACEBOOK_KEY = "facebook";
        
        private readonly SbsCore _core;

        public SbsPaymentHistory(SbsCore core)
        {
            this._core = core;
        }

        /// <summary>
        /// Runs synchronously on the calling thread. If the status is anything but 200 OK, the
        /// returned Payments has all three arrays null. If parsing the outer "payments" object
        /// throws, arrays assigned before the failure are kept and the rest stay null.
        /// </summary>
        public SbsPaymentHistory.Payments GetPaymentHistory()
        {
            SbsRequest request = CreatePaymentHistoryRequest();
            SbsResponse response = _core.Networking.SendRequest(request);
            Payments payments = new Payments();

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                try
                {
                    string responseJson = response.BodyString;
                    var paymentsDictionary = new SbsDictionary(responseJson).GetDictionary(PAYMENTS_KEY);
                    payments.ios = GetDetailsOrDefault(paymentsDictionary,IOS_KEY);
                    payments.google = GetDetailsOrDefault(paymentsDictionary,GOOGLE_KEY);
                    payments.facebook = GetDetailsOrDefault(paymentsDictionary,FACEBOOK_KEY);
                }
                catch (Exception)
                {
                    Utilities.Log.Error("PAYMENT HISTORY : FAILED TO PARSE SERVER RESPONSE");
                }
            }
            return payments;
        }

        /// <summary>
        /// Returns an empty array, never null, when the key is absent or its entry can't be
        /// deserialized. Only a present, parseable entry gives a filled array, by re-serializing
        /// the sub-dictionary to JSON and deserializing it as PaymentDetails[].
        /// </summary>
        private PaymentDetails[] GetDetailsOrDefault(SbsDictionary dict,string key)
        {
            PaymentDetails[] details = new PaymentDetails[0];
            try
            {
                if (dict.HasKey(key))
                {
                    details = Json.Deserialize<PaymentDetails[]>(dict.GetDictionary(key).ToJson());
                }
            }
            catch (Exception)
            {
                Utilities.Log.Error("PAYMENT HISTORY : FAILED TO PARSE SERVER RESPONSE DETAILS FOR KEY "+key);
            }
            return details;
        }

        /// <summary>
        /// Signed GET for the current user's id; for user_id "42" the path is
        /// "/users/42/payments?details=true".
        /// </summary>
        private SbsRequest CreatePaymentHistoryRequest()
        {
            return new SbsRequest
            {
                UseSignature = true,
                Method = HttpMethod.GET,
                Path = string.Format("/users/{0}/payments?details=true", this._core.Credentials.user_id)
            };
        }
    }
}
