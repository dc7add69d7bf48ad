using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Json2Sharp;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Extensions;

namespace Alsanor.Services.SocialAssociation
{
    /// <summary>
    /// Signed calls behind the social associations. PUT on the association path answers 201 when
    /// the platform id was linked to the current user, 200 with {"user_id"} when it was linked
    /// already (to that user), 409 with {"user_id","current_user_fresh"} when it belongs to another
    /// user, and 412 when the current user is linked to another id of that platform.
    /// </summary>
    public class SbsSocialAssociationRequests
    {
        public const string NEW_USER_PATH = "/users";

        private SbsCore _core;

        public SbsSocialAssociationRequests(SbsCore core)
        {
            _core = core;
        }

        public SbsResponse sendSbsAssociationRequest(string path)
        {
            return _core.Networking.SendRequest(new SbsRequest {
                Method = HttpMethod.PUT,
                Path = path,
                UseSignature = true
            });
        }

        /// <summary>
        /// Asks for a new, empty user for this device; the answer is 201 with {"user_id"}.
        /// </summary>
        public SbsResponse sendSbsNewUserCreationRequest()
        {
            return _core.Networking.SendRequest(new SbsRequest {
                Method = HttpMethod.POST,
                Path = NEW_USER_PATH,
                UseSignature = true,
                Body = "{}"
            });
        }

        public static SBSAssociationResponseType GetResponseType(SbsResponse response, string userId, out string otherUserId)
        {
            otherUserId = null;
            SbsUserAnswer answer = ParseAnswer(response);

            if (response.StatusCode.Is(201) || response.StatusCode.Is(204))
            {
                return SBSAssociationResponseType.Success;
            }
            if (response.StatusCode.Is(200))
            {
                if (answer == null || answer.user_id == null || answer.user_id == userId)
                {
                    return SBSAssociationResponseType.SameUser;
                }
                otherUserId = answer.user_id;
                return SBSAssociationResponseType.DifferentUser;
            }
            if (response.StatusCode.Is(409) && answer != null && !string.IsNullOrEmpty(answer.user_id))
            {
                otherUserId = answer.user_id;
                return answer.current_user_fresh ? SBSAssociationResponseType.DifferentFreshUser : SBSAssociationResponseType.DifferentUser;
            }
            if (response.StatusCode.Is(412))
            {
                return SBSAssociationResponseType.FreshUser;
            }
            return SBSAssociationResponseType.Failed;
        }

        public static bool IsSuccessfulResponse(SbsResponse response)
        {
            return response != null && response.StatusCode.In(200, 201, 204);
        }

        public static string ProcessNewUserCreationResponse(SbsResponse response)
        {
            SbsUserAnswer answer = ParseAnswer(response);
            return answer != null ? answer.user_id : null;
        }

        private static SbsUserAnswer ParseAnswer(SbsResponse response)
        {
            if (response == null || string.IsNullOrEmpty(response.BodyString))
            {
                return null;
            }
            try
            {
                return Json.Deserialize<SbsUserAnswer>(response.BodyString);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
