/*
 * Base for admin commands, sending an admin_tool tracking event named from the command and its
 * first argument.
 */
using Alsanor.HiddenGame.Service;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.SbsCommands
{
	public abstract class BaseSbsCommandProcessor : Command
	{
		[Inject]
		public ITrackingService TrackingService { get; set; }

		protected void SendTrackingCall(Alsanor.Services.KeyValueStore.SbsCommand command)
		{
			string argsContent=null;
			if (command.args != null && command.args.Length > 0)
			{
				argsContent = command.args[0].ToString();
			}

			// Name "x" with first argument 5 gives "x_5"; with no arguments the null formats as
			// empty, giving "x_".
			TrackingService.TrackEvent("admin_tool", new object[] { string.Format("{0}_{1}", command.name, argsContent) });
		}
	}
}
