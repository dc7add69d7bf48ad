/*
 * Login progress in three stages: not authenticated, authenticating, then authenticated.
 */
namespace Alsanor.HiddenGame.Service.Configuration
{
	public enum AuthState
	{
		NotAuthenticated,
		Authenticating,
		Authenticated
	}
}
