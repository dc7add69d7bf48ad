/*
 * Publishes an Open Graph story for a Facebook id by sending a signed POST to
 * /social/facebook/{id}/stories with a JSON body of story_id and variables. Only a 202 status
 * counts as success. Every other status, whether HasError reports an error or not, returns false.
 * The async variant runs the same blocking call inside a promise.
 */
using System.Collections.Generic;
using Promises;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Extensions;

namespace Alsanor.Services.OpenGraphRelay
{
	public class SbsOpenGraphRelay
	{
		private SbsCore _core;

		public SbsOpenGraphRelay(SbsCore core) {
			_core = core;
		}
		
		/**
		 * Blocks until story request is done.
		 * @facebookId specifies the id of the user whose friends will see the story.
		 * @storyId is the specific story id from server.
		 * @replacements is a list of key-value tags that might be used within the story translation
		 */
		public bool PublishStoryForFacebookId(string facebookId, string storyId, Dictionary<string, object> replacements = null) {
			// Null ids throw ArgumentException before any request; empty strings pass this check.
			Assert.That(facebookId != null, "'facebookId' must not be null.");
			Assert.That(storyId != null, "'storyId' must not be null.");

			// A null replacements map is sent as an empty object, so variables is always present
			// in the body.
			var body = new Dictionary<string, object> {
				{"story_id", storyId},
				{"variables", replacements != null ? replacements : new Dictionary<string, object>()}
			};

			SbsResponse response = _core.Networking.SendRequest(CreateStoryRequest(facebookId, body));
			if (response.StatusCode.Is(202)) { 
				// StatusCode 202 returned when request was successful
				return true;
			} else if(response.HasError()) {
				// Some error occurred while performing story request
			}

			// Some failure occurred
			return false;
		}

		public Promise<bool> PublishStoryForFacebookIdAsync(string facebookId, string storyId, Dictionary<string, object> replacements = null) {
			return Promise.WithAction(() => PublishStoryForFacebookId(facebookId, storyId, replacements));
		}

		/// <summary>
		/// Json.Serialize turns the body dictionary into the request's JSON text.
		/// </summary>
		protected static SbsRequest CreateStoryRequest(string facebookId, Dictionary<string, object> body) {
			return new SbsRequest {
				Method = HttpMethod.POST,
				Path = string.Format("/social/facebook/{0}/stories", facebookId),
				UseSignature = true,
				Body = Json.Serialize(body)
			};
		}
	}
}
