/*
 * Connects the gather-your-thoughts view to the game's signals. When the start signal fires, the
 * player's current task and its follow-up tasks that are not yet completed go to the view. The
 * view's task choice and its completion are passed on as the follow-up-task and end-game signals.
 * Each handler removes its own listener before acting, so each step runs at most once per
 * registration.
 */
using System.Linq;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using strange.extensions.mediation.impl;

namespace Alsanor.HiddenGame.Views.GatherYourThoughts
{
	public class GatherYourThoughtsMediator : Mediator
	{
		private GatherYourThoughtsTask _task;

		[Inject]
		public GatherYourThoughtsView View { get; set; }

		[Inject]
		public Player Player { get; set; }

		[Inject]
		public GatherYourThoughtsStartGameSignal GatherYourThoughtsStartGameSignal { get; set; }

		[Inject]
		public GatherYourThoughtsEndGameSignal GatherYourThoughtsEndGameSignal { get; set; }

		[Inject]
		public SelectGatherYourThoughtsFollowUpTaskSignal SelectGatherYourThoughtsFollowUpTaskSignal { get; set; }

		public override void OnRegister ()
		{
			GatherYourThoughtsStartGameSignal.AddListener(StartGame);

			// The cast throws if the player's current task is not a GatherYourThoughtsTask, so
			// this mediator only works while such a task is current.
			_task = (GatherYourThoughtsTask)Player.CurrentTask;
	
			View.TaskSelectedSignal.AddListener(HandleTaskSelected);
			View.CompleteSignal.AddListener(HandleViewCompleteSignal);
		}

		public override void OnRemove()
		{
			GatherYourThoughtsStartGameSignal.RemoveListener(StartGame);
		}

		private void HandleTaskSelected(ITask task)
		{
			View.TaskSelectedSignal.RemoveListener(HandleTaskSelected);
			// The Where filter is lazy, so each follow-up task's Completed flag is read when the
			// receiver enumerates the sequence, not here.
			SelectGatherYourThoughtsFollowUpTaskSignal.Dispatch(task, _task.SuccedingTasks.Where(t => !t.Progress.Completed));
		}

		private void HandleViewCompleteSignal()
		{
			View.CompleteSignal.RemoveListener(HandleViewCompleteSignal);
			GatherYourThoughtsEndGameSignal.Dispatch();
		}

		private void StartGame()
		{
			GatherYourThoughtsStartGameSignal.RemoveListener(StartGame);
			View.ShowFrames(_task, _task.SuccedingTasks.Where(t => !t.Progress.Completed));
		}
	}
}
