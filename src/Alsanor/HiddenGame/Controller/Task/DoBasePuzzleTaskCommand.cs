/*
 * Base for the puzzle task commands. Subclasses only choose the MainView. This class has the
 * retain-until-started base load that view non-additively, then dispatches a stop of the playlist
 * named "Music".
 */
using strange.extensions.command.impl;

using Alsanor.HiddenGame.Service.Configuration;

using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Controller.GameFlow;

namespace Alsanor.HiddenGame.Controller.Task
{
	public abstract class DoBasePuzzleTaskCommand : LoadAndRetainUntilContextStartedCommand
	{
		protected DoBasePuzzleTaskCommand()
		{
		}

		[Inject]
		public StopAudioPlayListSignal StopAudioPlayListSignal {
			get;
			set;
		}

		protected override bool LoadAdditively {
			get {
				return false;
			}
		}

		public override void Execute()
		{
			base.Execute();
			StopAudioPlayListSignal.Dispatch("Music");
		}
	}
}
