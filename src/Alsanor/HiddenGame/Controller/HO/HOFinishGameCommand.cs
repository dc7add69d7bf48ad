/*
 * Finishes a hidden-object round. It derives the time and accuracy scores, decides whether the
 * round beat the scene high score, adds the score to the scene's total and mastery, and counts the
 * scene as played. It then dispatches GrantRewardsSignal with the model's rewards. A first-episode
 * rule can raise BaseScore so that a clue-finding round reaches the next mastery badge. When the
 * round was played to grind for a task badge, a funnel event is tracked.
 */
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service.Configuration;

using System.Linq;
using Alsanor.HiddenGame.Constants;
using Alsanor;
using Alsanor.HiddenGame.Service;
using strange.extensions.command.impl;
using UnityEngine;



namespace Alsanor.HiddenGame.Controller.HO
{
    public class HOFinishGameCommand : Command
    {
        public HOFinishGameCommand()
        { }

        [Inject]
        public HOGameModel HOGameModel { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public GrantRewardsSignal GrantRewardsSignal { get; set; }

        [Inject]
        public HOBonusSettingsManager HOBonusSettingsManager { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { get; set; }

        [Inject]
        public GameState GameState { get; set; }
       
        public override void Execute()
        {
            CalculateScores();
            CalculateLeaderboardScores();
            GrantRewardsSignal.Dispatch(HOGameModel.Rewards, true);

            if (HOGameModel.CanDoTaskGrindedFor)
            {
                // The funnel key joins the task id and the enum name with a dot; an id of T5 gives
                // "T5.grinded_badge_req_for_task".
                TrackFunnelSignal.Dispatch(string.Format("{0}.{1}", HOGameModel.TaskToGrindFor.Id, FunnelType.grinded_badge_req_for_task), false);
            }
        }

        private void CalculateScores()
        {
            var settings = HOBonusSettingsManager.Settings;

            // The time bonus shrinks as play time grows, then is rounded to the nearest 100 and
            // capped. With baseTimebonus 30000 and 120 seconds, 250 becomes (int)(300/100)*100 =
            // 300, and Min then applies maxTimebonus.
            float timeBonus = settings.baseTimebonus / HOGameModel.ElapsedTimeInSeconds;
            timeBonus = (int) ((timeBonus + 50) / 100) * 100;

            HOGameModel.TimeScore = Mathf.Min((int)timeBonus, settings.maxTimebonus);
            // Each missed click subtracts minAccuracy, and minAccuracy is also the floor. With
            // base 1000 and min 100, 3 misses give 700, while 12 misses give -200, which is
            // clamped to 100.
            HOGameModel.AccuracyScore = Mathf.Max(settings.minAccuracy, 
								settings.baseAccuracy - HOGameModel.MissedClicks * settings.minAccuracy);
			// The comparison is strict, so tying the previous high score does not count as a new
			// one.
			HOGameModel.IsHighScore = HOGameModel.LastPlayScore > HOGameModel.Scene.Progress.Highscore;
            if (HOGameModel.IsHighScore)
            {
				HOGameModel.Scene.Progress.Highscore = HOGameModel.LastPlayScore;
            }

			// This runs after the high-score decision and before the round's score is added to the
			// scene total.
			CheckAndCalculateForcedBadgeForFirstEpisode ();

            // Add score to scene
            HOGameModel.Scene.Progress.TotalScore = HOGameModel.Scene.Progress.TotalScore + HOGameModel.LastPlayScore;
			// Taking the maximum keeps stored mastery from dropping after a weaker round.
			HOGameModel.Scene.Progress.Mastery = Mathf.Max (HOGameModel.Scene.Progress.Mastery, HOGameModel.Scene.Progress.CalculatedMastery);

            // wait with badge animations until after the high-score animation
			var gainedMasteryStars = HOGameModel.Scene.Progress.Mastery - HOGameModel.StartingMastery;

			// The flag is only set here, and this command never clears it, so badge updates wait
			// only when at least one mastery star was gained.
			if (gainedMasteryStars > 0) {
				GameState.DelayBadgeUpdate = true;
			}
		}

        private void CalculateLeaderboardScores()
        {
			Player.TotalScenesPlayed++;
        }

        // Forced Badge #9: Scenes in Snowy Cabin added after release: When completing a location, player will earn 1 at least 1 Mastery Badge.
		// If total score + score from current scene is larger than score for 1 badge, increase total score to fake player winning at least 1 badge.
        private void CheckAndCalculateForcedBadgeForFirstEpisode()
        {
            // Example: requirements start at 1000, the total is 600 and the last score is 200, so
            // newTotal is 800. Mastery stays 0 on both sides, so requirement[0], 1000, minus 800
            // adds 200 to BaseScore. Scenes already at MaxPossibleMastery are skipped.
            if (Player.CurrentEpisode.Id.EqualsIgnoreCase(GameConstants.FIRST_EPISODE) && HOGameModel.Task is FindClueInSceneTask)
            {
                int newTotal = HOGameModel.Scene.Progress.TotalScore + HOGameModel.LastPlayScore;

                int currentMastery = HOGameModel.Scene.Progress.CalculatedMastery;
                int newMastery = HOGameModel.Scene.Progress.CalculateMastery(newTotal);

                if (currentMastery == newMastery && currentMastery < HOGameModel.Scene.MaxPossibleMastery)
                {
                    int scoreUntilNextMastery = HOGameModel.Scene.MasteryScoreRequirements[currentMastery] - newTotal;

                    if (scoreUntilNextMastery > 0)
                    {
                        HOGameModel.BaseScore += scoreUntilNextMastery;
                    }
                }
            }
        }
    }
}
