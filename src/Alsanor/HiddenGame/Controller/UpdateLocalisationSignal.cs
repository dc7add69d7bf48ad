/*
 * Declares a Strange signal dispatched with a single string argument.
 */
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller
{
	public class UpdateLocalisationSignal : Signal<string>
	{
	}
}
