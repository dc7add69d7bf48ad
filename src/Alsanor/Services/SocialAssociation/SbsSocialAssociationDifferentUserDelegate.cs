/*
 * Callback given a switch delegate for the different-user case.
 */
namespace Alsanor.Services.SocialAssociation
{
	public delegate void SbsSocialAssociationDifferentUserDelegate (SbsSocialAssociationSwitchDifferentUserDelegate switchUser);
}
