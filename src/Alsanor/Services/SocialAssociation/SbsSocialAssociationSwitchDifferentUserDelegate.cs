/*
 * Performs the different-user switch and returns its association result.
 */
namespace Alsanor.Services.SocialAssociation
{
	public delegate SBSAssociationResult SbsSocialAssociationSwitchDifferentUserDelegate();
}
