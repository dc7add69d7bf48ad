/*
 * Declares two signals: free-gift scene setup with an int, and a granted gift with no payload.
 */
using strange.extensions.signal.impl;


namespace Alsanor.HiddenGame.Controller
{
	public class SetFreeGiftSceneSignal : Signal<int>
	{
	}
	
	public class FreeGiftGrantedSignal : Signal
	{
	}
}
