/*
 * Declares ShowAchievementsSignal, a Strange signal dispatched with no arguments.
 */
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	public class ShowAchievementsSignal : Signal
	{}
}
