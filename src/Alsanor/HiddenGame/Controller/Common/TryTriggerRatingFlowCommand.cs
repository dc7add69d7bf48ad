/*
 * Decides whether to open the rating filter scene, which the base command loads additively. All
 * common conditions must hold. Then either the early path must hold (current episode is the
 * configured one and the session count is not above the maximum) or the late path (enough recent
 * days, each with enough sessions). Subclasses can tighten the early and late paths through the
 * virtual properties. The per-day session list it reads is kept by
 * UpdateSessionDataForRatingFilterCommand, with the most recent day at index 0.
 */
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Service.CDNService;
using System.Linq;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Util.Versioning;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Constants;
using System;
using Alsanor.Tracking;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class TryTriggerRatingFlowCommand : LoadAndRetainUntilContextExitedCommand
    {
        [Inject]
        public Player Player {
            get;
            set;
        }

        [Inject]
        public GenericConfigurationManager GenericConfigurationManager {
            get;
            set;
        }

        [Inject]
        public GameSettings GameSettings {
            get;
            set;
        }

        protected override MainView MainView
        {
            get
            {
                return MainView.RatingFilterScene;
            }
        }

        protected override bool LoadAdditively {
            get {
                return true;
            }
        }

        protected virtual bool EarlyConditionsFulfilled
        {
            get
            {
                // The negated comparison allows up to the maximum. With maxPlayedSessions 5,
                // session 5 passes and session 6 fails.
                return Player.CurrentEpisodeId == RatingFilter.showAtEndOfEpisodeId &&
                    !(Player.NumTotalSessions > RatingFilter.maxPlayedSessions);
            }
        }

        protected virtual bool LateConditionsFulfilled
        {
            get
            {
                return HasEnoughConsecutiveDaysAndSessions(Player.SessionData,
                    RatingFilter.consecutivePlayingDays, RatingFilter.sessionsPerDay);
            }
        }

        protected bool CommonConditionsFulfilled {
            get {
                // All of these must hold: a connection exists, the player's rating answer is still
                // Later, this build version is not disabled, no crash in the last 24 hours, no
                // gameplay quit in this session, and no rating request yet in this session.
                return AAContentManager.HasConnection
                    && Player.RateApp == RateApp.Later
                    && !RatingFilter.disabledForVersions.Contains(Player.BuildVersion)
                    && !Player.CrashedInLast24Hours
                    && !Player.QuitGameplayInCurrentSession
                    && !Player.AskedForRatingInSession;
            }
        }

        protected GenericConfigurationManager.RatingFilterConfig RatingFilter {
            get {
                return GenericConfigurationManager.RatingFilter;
            }
        }

        public override void Execute ()
        {
            // The trace evaluates all three condition properties, including subclass overrides,
            // even when the check below returns early.
            AlsanorDebug.Trace (CommonConditionsFulfilled, EarlyConditionsFulfilled, LateConditionsFulfilled);

            if(!CommonConditionsFulfilled) { return; }

            // The late path is only evaluated when the early one is false.
            if(EarlyConditionsFulfilled || LateConditionsFulfilled)
            {
                base.Execute ();
            }
        }

        private bool HasEnoughConsecutiveDaysAndSessions(List<int> consecutivePlayingDaysAndSessions, int dayThreshold, int sessionsPerDayThreshold)
        {

            // Only the newest dayThreshold entries are checked. With [3,2,4,1], 3 days and 2
            // sessions per day, the entries 3, 2 and 4 all pass, so the result is true. A
            // dayThreshold of 0 always gives true.
            return consecutivePlayingDaysAndSessions.Count >= dayThreshold &&
                consecutivePlayingDaysAndSessions.Take (dayThreshold).All (sessionsPerDay => sessionsPerDay >= sessionsPerDayThreshold);
        }
    }
}
