/*
 * Response kinds when associating a social account with a user.
 */
namespace Alsanor.Services.SocialAssociation
{
	public enum SBSAssociationResponseType
	{
		Failed,
		Success,
		SameUser,
		FreshUser,
		DifferentFreshUser,
		DifferentUser
	}
}
