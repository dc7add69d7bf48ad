/*
 * Strange command whose Execute does nothing, so dispatching whatever is bound to it has no effect
 * beyond creating and running the command.
 */
using Alsanor.HiddenGame.Constants;

using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model.Player;

using Alsanor.HiddenGame.Controller.HO;
using Alsanor.HiddenGame.Model;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.HOGame;



namespace Alsanor.HiddenGame.Controller.GlobalMap
{
	public class GlobalMapStartCommand : Command
	{

		public GlobalMapStartCommand ()
		{
		}

		public override void Execute(){
		}
	}
}
