/*
 * Declares an empty, argument-free signal that differs from other signals only by its type.
 */
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	public class PlayerItemPopupCompletedSignal : Signal
	{
	}
}
