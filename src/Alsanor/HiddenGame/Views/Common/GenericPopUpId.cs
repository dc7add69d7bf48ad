/*
 * Popup ids with explicit values; 2 has no member, so the values go from 1 to 3.
 */
using strange.extensions.command.api;

namespace Alsanor.HiddenGame.Views.Common
{
	public enum GenericPopUpId
	{
		ForceUpdate = 1,
		Notification = 3,
		LoveGamePopup = 4,
		RatingPopup = 5,
		FeedbackPopup = 6,
		GenericPopup = 7,
		IapWarning = 8,
		ConfirmQuit = 9,
		Announcement = 10
	}
}
