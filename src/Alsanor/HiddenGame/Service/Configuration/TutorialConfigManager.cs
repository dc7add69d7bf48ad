/*
 * Tracks tutorial progress as a count per step: _tutorialSteps fixes how many times each step must
 * be done, and the player's DoneTutorialSteps records how many times it has been done.
 * UpdateConfig ignores its JSON, so this table is fixed in code. MigrateTutorialState converts the
 * older single TutorialIndex into these counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Tutorial;

namespace Alsanor.HiddenGame.Service.Configuration {
	public class TutorialConfigManager : IConfigHolder {
		/// <summary>
		/// Ordered list read by MigrateTutorialState; HOItem appears twice, matching its required
		/// count of 2.
		/// </summary>
		private List<TutorialStep> _tutorialOldSteps = new List<TutorialStep>() {TutorialStep.HOItem, TutorialStep.HOItem, TutorialStep.TimerTaskStart, TutorialStep.TimerTaskSkip, TutorialStep.EndRound, TutorialStep.BadgeTask, TutorialStep.TutorialGameLoop, TutorialStep.EpisodeGateFreeGift, TutorialStep.EpisodeGateSkip};

		private Dictionary<TutorialStep, int> _tutorialSteps = new Dictionary<TutorialStep, int>
		{
			{TutorialStep.None, 0},
			{TutorialStep.TaskComplete, 0},
			{TutorialStep.HOItem, 2},
			{TutorialStep.TimerTaskStart, 1},
			{TutorialStep.TimerTaskSkip, 1},
			{TutorialStep.EndRound, 1},
			{TutorialStep.BadgeTask, 2},
			{TutorialStep.TutorialGameLoop, 1},
			{TutorialStep.EpisodeGateFreeGift, 1},
			{TutorialStep.EpisodeGateSkip, 1}
		};

		[Inject]
		public Player Player { get; set; }

		public Dictionary<TutorialStep, int> TutorialSteps { get { return _tutorialSteps; } }

		public void UpdateConfig(string json) {
		}

		public bool HasOpenStep(TutorialStep tutorialStep)
		{
			// A step is open while its done count is below the required count, for example HOItem
			// with 1 of 2 done; steps requiring 0 are never open.
			return _tutorialSteps[tutorialStep] - Player.DoneTutorialSteps.GetValueOrDefault(tutorialStep, 0) > 0;
		}

		public bool AllTutorialStepsCompleted {
			get
			{
				foreach (KeyValuePair<TutorialStep,int> tutorialStep in _tutorialSteps)
				{
					// Requires exact equality, so a count above the required one also reads as
					// incomplete; missing entries count as 0.
					if (tutorialStep.Value != Player.DoneTutorialSteps.GetValueOrDefault(tutorialStep.Key, 0))
					{
						return false;
					}
				}
				return true;
			}
		}

		public void CompleteAllTutorialSteps()
		{
			foreach (KeyValuePair<TutorialStep,int> tutorialStep in _tutorialSteps)
			{
				// Zero-count steps are written too, so every step in the table ends up with an
				// entry.
				Player.DoneTutorialSteps[tutorialStep.Key] = tutorialStep.Value;
			}
		}

		public void MigrateTutorialState()
		{
			AlsanorDebug.LogWarning(Player.TutorialIndex, _tutorialOldSteps.Count);
			// Each of the first TutorialIndex old steps, nine at most, is set to its full required
			// count rather than incremented. For example, an index of 3 gives HOItem 2 and
			// TimerTaskStart 1.
			for (int i = 0; i < Player.TutorialIndex && i < _tutorialOldSteps.Count; i++)
			{
				TutorialStep tutorialStep = _tutorialOldSteps[i];
				int counter = _tutorialSteps[tutorialStep];
				Player.DoneTutorialSteps[tutorialStep] = counter;
			}

			// Reset so that a later call marks nothing.
			Player.TutorialIndex = 0;
		}
	}
}
