/*
 * Declares a signal that hands a ParsedException from the error analytics namespace to its
 * listeners.
 */
using Alsanor.Services.ErrorAnalytics;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	public class ExceptionCaughtSignal : Signal<ParsedException>
	{
	}
}
