/*
 * Links the current user to a Facebook id by sending a signed PUT to /social/facebook/{id} and
 * reading which user ids the server answers with. On 428 or 412 the body's user_ids list is used;
 * on 200 or 204 the current user id is kept. Any other status yields null, leaves the credentials
 * alone and returns false. On success the first id becomes the user id, facebook_id is set and the
 * credentials are saved. The async variant runs the same blocking call inside a promise.
 */
using System.Collections;
using System.Collections.Generic;
using Promises;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Extensions;

namespace Alsanor.Services.Facebook
{
	public class SbsFacebook
	{
		private SbsCore _core;

		public SbsFacebook(SbsCore core) {
			_core = core;
		}

		public virtual bool AssociateWithFacebookId(string facebookId) {

			bool result = false;
			SbsRequest request = CreateFacebookLoginRequest(facebookId);
			SbsResponse response = _core.Networking.SendRequest(request);
			List<string> associatedFacebookIds = GetAssociatedFacebookIdsFromResponse(facebookId, response);

			// Both null (unexpected status) and an empty user_ids list count as failure.
			if(associatedFacebookIds != null && associatedFacebookIds.Count > 0) {
				// user merge happened or already better user on server
				_core.Credentials.user_id = associatedFacebookIds[0];
				_core.Credentials.facebook_id = facebookId;

				// Saved only after both fields change, so the stored credentials never hold one
				// without the other.
				_core.CredentialsStorage.SaveCredentials(_core.Credentials);

				result = true;
			}

			return result;
		}

		/**
		 * Associates the guest user with the Facebook account in the background.
		 * If successful the stored credentials are updated with the associated user.
		 */
		public virtual Promise<bool> AssociateWithFacebookIdAsync(string facebookId) {
			return Promise.WithAction(() => AssociateWithFacebookId(facebookId));
		}

		private List<string> GetAssociatedFacebookIdsFromResponse(string facebookId, SbsResponse response)
		{
			List<string> associatedFacebookIds = null;

			if(response.StatusCode.In(428,412)) {
				IDictionary responseBody = response.ParseBody();
				IEnumerable userIds = responseBody["user_ids"] as IEnumerable;
				associatedFacebookIds = new List<string>();
				foreach(object userId in userIds) {
					associatedFacebookIds.Add(userId.ToString());
				};
			} else if(response.StatusCode.In(200,204)) {
				associatedFacebookIds = new List<string>();
				// On 200 or 204 the caller rewrites the same user_id, so only facebook_id actually
				// changes.
				associatedFacebookIds.Add(_core.Credentials.user_id);
			}

			return associatedFacebookIds;
		}

		private SbsRequest CreateFacebookLoginRequest(string facebookId) {
			return new SbsRequest {
				Method = HttpMethod.PUT,
				Path = string.Format("/social/facebook/{0}", facebookId),
				UseSignature = true
			};
		}
	}
}
