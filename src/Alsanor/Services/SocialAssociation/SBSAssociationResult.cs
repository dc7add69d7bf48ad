/*
 * Final association outcomes, with failure and error as separate cases.
 */
namespace Alsanor.Services.SocialAssociation
{
	public enum SBSAssociationResult
	{
		Success,
		FreshUser,
		DifferentFreshUser,
		DifferentExistingUser,
		Failed,
		Errored
	}
}
