/*
 * Command that finishes the player's current task. It completes the task's progress, then
 * discovers scenes and queues newly opened tasks for display. Next it saves episode progress,
 * tracks the completion and records any offer triggered by the task. It grants scene accesses and
 * sends the journal signal. Unless the task skips the complete view, it also grants rewards, sends
 * a funnel event and loads the end-round view through the retaining base command. Release clears
 * Player.CurrentTask, which ties the command's lifetime to that field.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections.Generic;

using Alsanor.HiddenGame.Controller.GameFlow;

using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;

using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;


using strange.extensions.command.impl;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.HiddenGame.Controller;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class CompleteTaskCommand : LoadAndRetainUntilContextExitedCommand
	{
		public CompleteTaskCommand()
		{
		}

		[Inject]
		public Player Player {
			get;
			set;
		}

		/// <summary>
		/// This is read from Player.CurrentTask on every access, so after Release clears that field
		/// it becomes null.
		/// </summary>
		ITask Task {
			get {
				return Player.CurrentTask;
			}
		}

		[Inject]
		public GrantRewardsSignal GrantRewardsSignal {
			get;
			set;
		}
		
		[Inject]
		public GrantSceneAccessesSignal GrantSceneAccessesSignal {
			get;
			set;
		}

		[Inject]
		public ShowJournalSignal ShowJournalSignal {
			get;
			set;
		}
		
		[Inject]
		public PlayJingleSignal PlayJingleSignal {
			get;
			set;
		}

		[Inject]
		public ShowMainMenuSignal ShowMainMenuSignal {
			get;
			set;
		}

		[Inject]
		public SaveEpisodeProgressSignal SaveEpisodeProgressSignal {
			get;
			set;
		}

		[Inject]
		public GameState GameState {
			get;
			set;
		}

		[Inject]
		public ITrackingService TrackingService {
			get;
			set;
		}

		[Inject]
		public StopAudioPlayListSignal StopAudioPlayListSignal {
			get;
			set;
		}

		[Inject]
		public GenericConfigurationManager GenericConfigurationManager {
			get;
			set;
		}

		[Inject]
		public TrackFunnelSignal TrackFunnelSignal {
			get;
			set;
		}

		[Inject]
		public IPaymentService PaymentService {
			get;
			set;
		}

		[Inject]
		public ITimeService ITimeService { get; set; }

		[Inject]
		public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }

		/// <summary>
		/// Tells the base loader to load the end-round view additively.
		/// </summary>
		protected override bool LoadAdditively {
			get {
				return true;
			}
		}

		protected override Model.UI.MainView MainView {
			get {
				return Model.UI.MainView.EndRoundScene;
			}
		}

		public override void Execute()
		{
			// With no current task, nothing is completed, saved or shown.
			if (Task == null) {
				return;
			}

			// This stops when the task's progress does not report completed after Complete(). In
			// that case no tracking, offers, accesses, rewards or view follow, although episode
			// progress was already saved.
			if (!ProcessCompleteTask()) {
				return;
			}
				
			TrackingService.TrackTaskCompleted(Task, GameState);
			CheckForOffers();

			GrantSceneAccesses();

            ShowJournalSignal.Dispatch(false);

			// Tasks with SkipCompleteView still get scene accesses and the journal signal, but
			// they get no rewards, no funnel event and no end-round view load.
			if (!Task.SkipCompleteView) {
				GrantRewards();
			
				// The key is the last completed task id and the funnel type joined by a dot. For
				// example, id t1 gives "t1." followed by the funnel type's string form.
				TrackFunnelSignal.Dispatch(
					string.Format("{0}.{1}", Player.LastCompletedTaskId, 
						Constants.FunnelType.task_complete), false);
				
				// The base command loads the view named by MainView, here EndRoundScene.
				base.Execute();
			} 
		}

		private void GrantSceneAccesses()
		{
			if (Task.SceneAccesses.IsNullOrEmptyCollection() == false) {
				GrantSceneAccessesSignal.Dispatch(Task.SceneAccesses);
			}
		}

		private void GrantRewards()
		{
			// Concat with ToList builds a new list, so Task.Rewards itself is never extended. For
			// example, rewards [A, B] with EnergyReward 3 dispatch [A, B, Energy x3].
			var rewards = Task.Rewards;
			if (GameState.PuzzleGameModel != null && GameState.PuzzleGameModel.EnergyReward > 0) {
				var energyReward = new Reward(PlayerItem.Energy, GameState.PuzzleGameModel.EnergyReward);
				rewards = rewards.Concat(energyReward.Yield()).ToList();
			} 
				
			GrantRewardsSignal.Dispatch(rewards, false);
		}

		protected void CheckForOffers()
		{
			AlsanorDebug.Trace(Player.CurrentTask.CompleteId);
			var packConfigs = PaymentService.GetPacks();
			string currentTaskId = Player.CurrentTask.CompleteId;

			// Only the first pack whose triggerPoints equals the task's CompleteId becomes an
			// active offer.
			var packForTask = packConfigs.Where(p => p.triggerPoints == currentTaskId).FirstOrDefault();

			if (packForTask != null) {
				AddActiveOffer(packForTask.id);
			}
		}

		protected void AddActiveOffer(string offerId)
		{
			// Existing offers keep their stored time, and no save is dispatched for them. A new
			// offer starts at DateTime.MinValue.
			if (!Player.ActiveOffers.ContainsKey(offerId)) {
				Player.ActiveOffers[offerId] = DateTime.MinValue;
				SaveCurrentPlayerSignal.Dispatch();
			}
		}

		protected virtual bool ProcessCompleteTask()
		{
			// The open-task list is snapshotted before Complete() so that tasks opened by
			// completing this one can be found by difference afterwards.
			var prevOpenTasks = Task.Episode.OpenTasks.ToList();
			Task.Progress.Complete();
			AddTaskDependentAnimationKeysToGameState(prevOpenTasks);

			// This runs after the new tasks' scenes were marked discovered, so the count includes
			// scenes discovered just now.
			Task.Episode.Progress.PlayableScenes = Task.Episode.FindAllItems<Scene>().Where(s => s.Progress.Discovered).Count();
			Task.Episode.Progress.BadgesSpent += Task.BadgesCost;
			SaveEpisodeProgressSignal.Dispatch(Task.Episode.Progress);
			return Task.Progress.Completed;
		}

		/// <summary>
		/// Example: if the open tasks were [T1, T2] before completion and [T2, T3] after, only T3
		/// is handled.
		/// </summary>
		void AddTaskDependentAnimationKeysToGameState(List<ITask> prevOpenTasks)
		{
			var newTasks = Task.Episode.OpenTasks.Where(task => !prevOpenTasks.Contains(task));

			foreach (var newTask in newTasks) {
				// Tasks flagged StartImmediately are not queued for the unlocked display;
				// ProcessNewTaskImmediateCommand looks for such tasks.
				if (!newTask.StartImmediately) {
					GameState.AddTasksToUnlockedTasksToShow(newTask.Yield());
				}

				if (newTask.Item is Scene) {
					var scene = newTask.Item as Scene;
					// A scene is discovered at most once. It is queued for display only when its
					// task does not start immediately.
					if (!scene.Progress.Discovered) {
						scene.Progress.Discovered = true;
						if (!newTask.StartImmediately) {
							GameState.DiscoveredScenesToShow.Add(scene);
						}
					}
				}
			}
		}			

		/// <summary>
		/// Clearing CurrentTask first means any later Execute on this command returns early.
		/// </summary>
		public override void Release()
		{
			Player.CurrentTask = null;
			base.Release();
		}
	}
}
