/*
 * Links the current account to a Game Center player through the shared association flow. Its path
 * template carries the player id and the verification fields as query parameters.
 * GameCenterVerificationData.ToArray supplies those fields in the template's placeholder order.
 */
using System;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Json2Sharp;
using Alsanor.Services.SocialAssociation;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Utilities.Extensions;
using Promises;

namespace Alsanor.Services.SocialAssociation
{
    public class SbsGameCenterAssociation : AbstractSbsSocialAssociation
    {
		/// <summary>
		/// The placeholders {0} to {4} must match the element order produced by
		/// GameCenterVerificationData.ToArray.
		/// </summary>
		public const string ASSOCIATION_PATH_TEMPLATE 		= "/social/game_center/{0}?pk_url={1}&timestamp={2}&salt={3}&signature={4}";

		public SbsGameCenterAssociation (SbsCore core) : base(core) {}

		public virtual Promise<SBSAssociationResult> AssociateWithGameCenterIdAsync(string bundleId, GameCenterVerificationData gameCenterData, SbsSocialAssociationFreshUserDelegate freshUserCallback, SbsSocialAssociationDifferentUserDelegate differentUserCallback)
    	{
			return Promise.WithAction(() => 
				{
					return AssociateWithGameCenterId(bundleId, gameCenterData, freshUserCallback, differentUserCallback);
				});
    	}

		public virtual SBSAssociationResult AssociateWithGameCenterId(string bundleId, GameCenterVerificationData gameCenterData, SbsSocialAssociationFreshUserDelegate freshUserCallback, SbsSocialAssociationDifferentUserDelegate differentUserCallback)
        {
            return Associate(bundleId, gameCenterData.ToArray(), freshUserCallback, differentUserCallback);
        }

		protected override string getAssociationPath()
		{
			return ASSOCIATION_PATH_TEMPLATE;
		}
    }

	public struct GameCenterVerificationData
	{
        public string publicKeyUrl;
        public string signature;
        public string salt;
        public ulong  timestamp;
        public string playerId;

        public override string ToString()
        {
            return "GameCenterVerificationData - publicKeyUrl: " + publicKeyUrl + " ; signature: " + signature + " ; salt: " + salt + " timestamp: " + timestamp + " ; playerId: " + playerId;
        }
        /// <summary>
        /// The order is playerId, publicKeyUrl, timestamp, salt, signature, matching the template.
        /// The timestamp is not escaped because a ulong formats as digits only. A null string field
        /// makes Uri.EscapeDataString throw.
        /// </summary>
        public string[] ToArray()
        {
            return new string[]{Uri.EscapeDataString(playerId), Uri.EscapeDataString(publicKeyUrl), timestamp.ToString(), Uri.EscapeDataString(salt), Uri.EscapeDataString(signature)};
        }
    }
}
