/*
 * Turns a WebException from SbsNetworking into an SbsResponse. For status 412 or 428, the response
 * is built and its ETag persisted for the request path. For 500 or 503, the same request object is
 * resent until the retry limit is reached. Any other HTTP status is simply converted, and an
 * exception without a response becomes an error response.
 */
using System.Net;

using Alsanor.Services.Extensions;

namespace Alsanor.Services.Core.Network {
	public class SbsNetworkErrorHandler {
		
		public const int MAX_RETRIES = 3;
		public const int RETRY_TIMEOUT = 1;

		private SbsNetworking _networking;

		public SbsNetworkErrorHandler (SbsNetworking networking)
		{
			_networking = networking;
		}

		public SbsResponse HandleError(WebException ex, SbsRequest originalRequest)
		{
			SbsResponse result = null;
			var httpWebResponse = ex.Response as HttpWebResponse;
			 
			 if (httpWebResponse != null) {
				if (httpWebResponse.StatusCode.Is(428) 
        		|| httpWebResponse.StatusCode.Is(412)) {
					result = HandleDataConflict(originalRequest, httpWebResponse);
				} else if (httpWebResponse.StatusCode.Is(503) ||
					httpWebResponse.StatusCode.Is(500)) {
					result = HandleServerError(originalRequest, httpWebResponse);
				} else {
					result = _networking.HttpAdapter.BuildSbsResponse(httpWebResponse);
				}

			} else {
				result = new SbsResponse(ex);
			}
			 
			return result;
		}

		private SbsResponse HandleDataConflict(SbsRequest originalRequest, HttpWebResponse response)
		{
			var result = _networking.HttpAdapter.BuildSbsResponse(response);

			_networking.PersistEtag(originalRequest.Path, result);

			return result;
		}

		private SbsResponse HandleServerError(SbsRequest originalRequest, HttpWebResponse response)
		{
			// The counter lives on the request, so retries sent through SendRequest keep counting.
			// If it starts at zero, the first and second server errors retry and the third returns
			// the error response.
			var retryCount = IncrementRetryCounter(originalRequest);

			if (retryCount < MAX_RETRIES) {
				// Each retry uses a one-second timeout instead of the request's original one.
				originalRequest.TimeoutInSeconds = RETRY_TIMEOUT;
				return _networking.SendRequest(originalRequest);
			}

			return _networking.HttpAdapter.BuildSbsResponse(response);
		}

		private int IncrementRetryCounter(SbsRequest request) {
			request.Retries += 1;

			return request.Retries;
		}
	}
}
