/*
 * Only for an authenticated core-service session, wraps the injected player in an
 * AACommandProcessor and passes that processor's ProcessCommand to SbsAdminTool.ProcessCommands as
 * the callback. In any other auth state the command does nothing and finishes.
 */
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.Services.KeyValueStore;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller
{
	public class ProcessSbsCommandsCommand : strange.extensions.command.impl.Command
	{
		#region Injection

		[Inject]
		public Alsanor.HiddenGame.Model.Player.Progress.Player Player { get; set;}

		[Inject]
		public ISbsCoreService SbsCoreService { get; set;}

		#endregion

		public override void Execute() {
			if(SbsCoreService.state == AuthState.Authenticated){
				AACommandProcessor processor = new AACommandProcessor(Player);
				SbsAdminTool.ProcessCommands(processor.ProcessCommand);
			}
		}
	}
}
