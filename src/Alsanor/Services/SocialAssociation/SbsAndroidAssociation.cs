/*
 * Links the current account to a Google Play player id through the shared association flow. It
 * supplies a one-placeholder path template and turns AndroidAuthenticationData into the single
 * escaped value that fills it.
 */
using System;
using Promises;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Json2Sharp;
using Alsanor.Services.SocialAssociation;
using Alsanor.Services.Utilities.Extensions;

namespace Alsanor.Services.SocialAssociation
{
    public class SbsAndroidAssociation : AbstractSbsSocialAssociation
    {
        public const string ASSOCIATION_PATH_TEMPLATE       = "/social/google_play/{0}";

		public SbsAndroidAssociation (SbsCore core) : base(core) {}

		/// <summary>
		/// Wraps the synchronous call in a promise; the association, and any callbacks it triggers,
		/// run inside that promise's action.
		/// </summary>
		public virtual Promise<SBSAssociationResult> AssociateWithAndroidIdAsync(string bundleId, AndroidAuthenticationData associationData, SbsSocialAssociationFreshUserDelegate freshUserCallback, SbsSocialAssociationDifferentUserDelegate differentUserCallback)
		{
			return Promise.WithAction(() => 
				{
					return AssociateWithAndroidId(bundleId, associationData, freshUserCallback, differentUserCallback);
				});
		}

		public virtual SBSAssociationResult AssociateWithAndroidId(string bundleId, AndroidAuthenticationData associationData, SbsSocialAssociationFreshUserDelegate freshUserCallback, SbsSocialAssociationDifferentUserDelegate differentUserCallback)
        {
            return Associate(bundleId, associationData.ToArray(), freshUserCallback, differentUserCallback);
        }

        protected override string getAssociationPath()
        {
            return ASSOCIATION_PATH_TEMPLATE;
        }
    }

    public struct AndroidAuthenticationData
    {
        public string token;
        public string playerId;

        public override string ToString()
        {
            return "AndroidAuthenticationData - playerId: " + playerId + " ; token: " + token;
        }

        /// <summary>
        /// Only the escaped playerId goes into the path, so the token never reaches the request. A
        /// null playerId makes Uri.EscapeDataString throw.
        /// </summary>
        public string[] ToArray()
        {
            return new string[]{Uri.EscapeDataString(playerId)};
        }
    }
}
