/*
 * Shared logic for linking the current account to a platform identity. A subclass supplies a path
 * template, and Associate fills it with the escaped identity data and the bundle id. It sends the
 * request and maps the server's answer to a result. When the answer names a fresh or different
 * user, the caller's callback receives a resolution delegate. Invoking that delegate either
 * creates a new user or switches to the other one, and then Reset rebuilds the core's credentials
 * for the new user id.
 */
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Network;

namespace Alsanor.Services.SocialAssociation
{
    public abstract class AbstractSbsSocialAssociation
    {
        public const string ASSOCIATION_PATH_BASIC = "{0}&bundle_id={1}";

        protected SbsCore _core;
        protected SbsSocialAssociationRequests requests;

        public AbstractSbsSocialAssociation (SbsCore core)
        {
            this._core = core;
            requests = new SbsSocialAssociationRequests(_core);
        }

        /// <summary>
        /// Keeps the sbs id, device id and password from the current credentials and drops
        /// everything else. It clears stored credentials and deletes all ETags, so nothing cached
        /// for the previous user carries over, then installs the new credentials and user id.
        /// </summary>
        public void Reset (string newUserId)
        {

            SbsCredentials credentials = new SbsCredentials(_core.Credentials.sbs_id);
            credentials.device_id = _core.Credentials.device_id;
            credentials.password = _core.Credentials.password;

            _core.CredentialsStorage.ClearCredentials();
            _core.ETags.Delete();
            _core.Credentials = credentials;
            _core.UpdateUserId(newUserId);
        }

        protected abstract string getAssociationPath();

        /// <summary>
        /// Returns Failed without sending anything when credentials aren't set. Success and
        /// SameUser both count as Success, and any response type not listed also yields Failed.
        /// </summary>
        protected virtual SBSAssociationResult Associate (string bundleId, string[] associationData, SbsSocialAssociationFreshUserDelegate freshUserCallback, SbsSocialAssociationDifferentUserDelegate differentUserCallback)
        {
            if (!_core.AreCredentialsSet())
            {
                return SBSAssociationResult.Failed;
            }

            SbsResponse response = sendSbsAssociationRequest(bundleId,associationData);

            string otherUserId;
            SBSAssociationResponseType responseType = SbsSocialAssociationRequests.GetResponseType(response, _core.Credentials.user_id, out otherUserId);

            switch (responseType)
            {
                case SBSAssociationResponseType.Success:
                    return SBSAssociationResult.Success;
                case SBSAssociationResponseType.SameUser:
                    return SBSAssociationResult.Success;
                case SBSAssociationResponseType.FreshUser:
                    return ProcessFreshUserResponse(freshUserCallback);
                case SBSAssociationResponseType.DifferentFreshUser:
                    return ProcessDifferentUser(true, otherUserId, differentUserCallback);
                case SBSAssociationResponseType.DifferentUser:
                    return ProcessDifferentUser(false, otherUserId, differentUserCallback);
            }

            return SBSAssociationResult.Failed;
        }

        /// <summary>
        /// The FreshUser result is returned right after the callback returns. A new user is created
        /// only if the callback invokes the resolution it was given.
        /// </summary>
        protected virtual SBSAssociationResult ProcessFreshUserResponse (SbsSocialAssociationFreshUserDelegate freshUserCallback)
        {
            freshUserCallback(FreshUserResolution);
            return SBSAssociationResult.FreshUser;
        }

        /// <summary>
        /// The closure captures otherUserId, so a later call to the resolution switches to that
        /// user. The return value only reports which case occurred.
        /// </summary>
        protected virtual SBSAssociationResult ProcessDifferentUser(bool freshUser, string otherUserId, SbsSocialAssociationDifferentUserDelegate differentUserCallback)
        {
            differentUserCallback(() =>
                {
                    return DifferentUserResolution(otherUserId);
                });
            return freshUser ? SBSAssociationResult.DifferentFreshUser : SBSAssociationResult.DifferentExistingUser;
        }

        protected virtual SBSAssociationResult FreshUserResolution()
        {
            SbsResponse response = requests.sendSbsNewUserCreationRequest();

            if (SbsSocialAssociationRequests.IsSuccessfulResponse(response))
            {
                string newUserId = SbsSocialAssociationRequests.ProcessNewUserCreationResponse(response);
                Reset(newUserId);
                return SBSAssociationResult.Success;
            }
            return SBSAssociationResult.Failed;
        }

        protected virtual SBSAssociationResult DifferentUserResolution(string userId)
        {
            Reset(userId);
            return SBSAssociationResult.Success;
        }

        /// <summary>
        /// Formats in two steps: the subclass template is filled with the data array, then the
        /// bundle id is appended. For Game Center with data [p, u, 5, s, g] and bundle b this gives
        /// "/social/game_center/p?pk_url=u&amp;timestamp=5&amp;salt=s&amp;signature=g&amp;bundle_id=b".
        /// </summary>
        protected virtual string MakeAssociationPath(string bundleId, string[] associationData)
        {
            return string.Format(ASSOCIATION_PATH_BASIC, getPlatformAssociationPath(associationData), bundleId);
        }

        /// <summary>
        /// The string[] binds to Format's object[] parameter, so its elements fill {0}, {1}, ... in
        /// order. Extra elements are ignored, and too few throws a FormatException.
        /// </summary>
        protected string getPlatformAssociationPath(string[] associationData)
        {
            return string.Format(getAssociationPath(), associationData);
        }

        protected SbsResponse sendSbsAssociationRequest(string bundleId, string[] associationData)
        {
            string path = MakeAssociationPath(bundleId, associationData);
            return requests.sendSbsAssociationRequest(path);
        }
    }
}
