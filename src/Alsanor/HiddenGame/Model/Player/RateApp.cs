/*
 * Choices for rating the app: yes, later or no.
 */
namespace Alsanor.HiddenGame.Model.Player
{
	public enum RateApp
	{
		Yes,
		Later,
		No
	}
}
