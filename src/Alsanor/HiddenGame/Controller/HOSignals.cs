/*
 * Declares the hidden-object scene signals for pause, quit, setup, item and clue finds, hints,
 * found animations, item replacement, the shop, replay and finish. Most carry no payload. The
 * others carry a bool for pause, a string with a bool for found items, a Clue, HOContainer arrays
 * or single containers, animation info, or a PlayerItem for the shop.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{

	public class HOPauseSignal : Signal<bool>
	{
	}
	public class HOQuitSignal : Signal
	{
	}
	public class HOSceneSetupSignal : Signal
	{
	}
	public class HOItemFoundSignal : Signal<string, bool>
	{
	}
	public class HOClueFoundSignal : Signal<Clue>
	{
	}
	/// <summary>
	/// Listeners receive the animation info together with an Action&lt;string&gt;. The signal only
	/// passes the callback along and never invokes it itself.
	/// </summary>
	public class HOSetupClueFoundEffectSignal : Signal<HOItemFoundAnimationInfo, System.Action<string>>
	{
	}
	public class HOShowClueFoundPopupSignal : Signal
	{
	}
	public class HOSkipClueFoundEffectSignal : Signal
	{
		
	}
	public class HOClueFoundCompletedSignal : Signal
	{
		
	}
	public class HOUpdateItemsSignal : Signal<HOContainer[]>
	{
	}
	public class HOHintSignal : Signal
	{
	}
	public class HOSuperHintSignal : Signal
	{
	}
	public class HOShowHintForObjectSignal : Signal<HOContainer>
	{
	}
	public class HOMissedClickSignal : Signal { }

	public class PlayItemFoundAnimationSignal : Signal<HOItemFoundAnimationInfo>
	{
	}
	public class PlayRandomRewardFoundAnimationSignal : Signal<HOItemFoundAnimationInfo>
	{
	}
	public class HOReplaceHiddenObjectSignal : Signal<string>
	{
	}
	
	public class HOShowShopMenuSignal : Signal<Alsanor.HiddenGame.Model.Player.Progress.PlayerItem>
	{
	}
	
	public class HOUpdateHintChargesSignal : Signal
	{
	}
	
	public class ReplayHOSceneSignal : Signal
	{
	}
	
	public class HOFinishGameSignal : Signal
	{
	}
}
