using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Controller.Task
{
	/// <summary>
	/// Leaves the finished episode for the latest episode the player has started.
	/// </summary>
	public class GoToLatestEpisodeCommand : strange.extensions.command.impl.Command
	{
		[Inject]
		public Player Player { get; set; }

		[Inject]
		public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { get; set; }

		[Inject]
		public LoadEpisodeSignal LoadEpisodeSignal { get; set; }

		public override void Execute()
		{
			Player.CurrentTask = null;
			CloseCurrentMainViewSignal.Dispatch();
			LoadEpisodeSignal.Dispatch(Player.LastEpisodeId);
		}
	}
}
