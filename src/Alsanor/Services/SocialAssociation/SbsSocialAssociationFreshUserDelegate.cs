/*
 * Callback given a switch delegate for the fresh-user case.
 */
namespace Alsanor.Services.SocialAssociation
{
	public delegate void SbsSocialAssociationFreshUserDelegate (SbsSocialAssociationSwitchFreshUserDelegate switchUser);
}
