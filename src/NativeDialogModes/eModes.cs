/*
 * Two dialog modes: the first is explicitly 0 and the second is implicitly 1.
 */
using UnityEngine;
namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE = 0x00,
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
