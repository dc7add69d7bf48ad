/*
 * Scene entry view: in Awake it builds a MainMenuContext around itself with autostartup and starts
 * it straight away.
 */
using Alsanor.HiddenGame.Setup;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using strange.extensions.signal.impl;
using strange.extensions.context.impl;

namespace Alsanor.HiddenGame.Setup
{
	public class MainMenuContextView : ContextView {

		void Awake () {
			context = new MainMenuContext(this, autoStartup:true);
			context.Start();
		}
	}
}
