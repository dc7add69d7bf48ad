/*
 * Player item popup variants: an item was added, the player ran out of one, or has no badge to
 * trade.
 */
namespace Alsanor.HiddenGame.Views.PlayerItemPopup
{
	public enum PopupMessageType
	{
		Add,
		OutOf,
		NoBadgeToTrade
	}
}
