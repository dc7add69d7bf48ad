/*
 * Completes a challenge task and shows the end-round scene, without clearing the current task and
 * without checking whether the task was completed earlier. A completed task adds one to the
 * episode's finished-challenge count. An incomplete task listens for the replay signal instead. On
 * replay, the scene is always re-requested through TryPlayHOSceneSignal; when the player's energy
 * covers the scene cost, the command first fails and stops listening. Release clears the current
 * task's item and removes the listener.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class CompleteChallengeTaskCommand : BaseCompleteTaskCommand
	{
		[Inject]
		public ReplayHOSceneSignal ReplayHOSceneSignal { get; set; }
		[Inject]
		public TryPlayHOSceneSignal TryPlayHOSceneSignal { get; set; }

		protected override MainView MainView { get { return MainView.EndRoundScene; } }
		protected override bool ClearCurrentTask { get { return false; } }
		protected override bool CheckIfAlreadyCompleted { get { return false; } }

		public override void Execute()
		{
			if (Task.Progress.Completed) {
				var globalEpisodeProgress = Player.CurrentEpisode.Progress.GlobalEpisodeProgress;
				globalEpisodeProgress.FinishedChallenges += 1;
			} else {
				ReplayHOSceneSignal.AddListener(HandleReplayHOScene);
			}
			base.Execute();
		}

		private void HandleReplayHOScene()
		{
			if(Player.Energy >= GameState.HOGameModel.Scene.EnergyCost){
				Fail();
				CleanUpSignalsAndSound();
			}
			TryPlayHOSceneSignal.Dispatch(GameState.HOGameModel.Scene);
		}

		private void CleanUpSignalsAndSound(){
			ReplayHOSceneSignal.RemoveListener(HandleReplayHOScene);
		}

		public override void Release ()
		{
			Player.CurrentTask.Item = null;
			CleanUpSignalsAndSound();
			base.Release ();
		}
	}
}
