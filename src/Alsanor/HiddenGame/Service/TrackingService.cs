/*
 * Sends gameplay analytics through the static Tracking library. Awake initialises the library,
 * loads a persisted record of total rounds and the last funnel step, registers the session start
 * and end callbacks, and adds a StandardParameters provider. InjectModels later supplies the
 * player, settings, episode manager and config service that those callbacks and parameters read,
 * and until then the session callbacks return false. Round, episode, task, purchase and funnel
 * methods each build a parameter dictionary and pass it to Tracking. Round ends and funnel
 * advances also update the persisted record and write it to disk.
 */
using Alsanor.Services.ErrorAnalytics;

using System;
using System.Collections.Generic;
using System.Linq;

using Alsanor.Tracking;
using Alsanor.Tracking.Parameters;
using Alsanor.Tracking.Tools;

using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Controller.Notifications;

using Alsanor.Threadsafe;

using UnityEngine;

using Time = Alsanor.Threadsafe.Time;
using Log = Alsanor.Services.ErrorAnalytics.Log;

namespace Alsanor.HiddenGame.Service
{
    /// <summary>
    /// Stored across launches through PersistentData; roundsPlayedTotal only ever grows in this
    /// code.
    /// </summary>
    public class TrackingServiceData
    {
        public int lastFunnelStep;
        public int roundsPlayedTotal;
    }

    public abstract class TrackingIds
    {
        public const string EVENT_LANGUAGE_CHANGE = "language_change";
    }

    public class TrackingService : MonoBehaviour, ITrackingService
    {
        public const string PERSISTENT_DATA_FILENAME = "trackingPersistentData";

        /// <summary>
        /// Created at field initialisation so Awake can register it before InjectModels fills in
        /// its sources.
        /// </summary>
        private StandardParameters _standardParams = new StandardParameters();

        private Player _player { get; set; }
        private IEpisodeManager _episodeManager;

        private bool _standardParamsAdded;

        private PersistentData<TrackingServiceData> _persistentData;

        private int _roundsPlayedInSession;
        /// <summary>
        /// Captured in OnSessionStart and reported as startlvl both at session end and in payment
        /// data.
        /// </summary>
        private int _maxPlayableSceneNumberAtSessionStart;

        public void InjectModels(Player player, GameSettings settings, IEpisodeManager episodeManager, IConfigService configService)
        {
            _player = player;
            _standardParams.Player = player;
            _standardParams.GameSettings = settings;
            _standardParams.ConfigService = configService;
            _episodeManager = episodeManager;
        }

        public int LastFunnelStep {
            get { return _persistentData.data.lastFunnelStep; }
        }

        private void Awake ()
        {
            Tracking.Tracking.Init("tracking.example/w");

            // Loaded before any tracking call, because TrackFunnel a few lines below reads and
            // writes this data.
            _persistentData = new PersistentData<TrackingServiceData>(Application.persistentDataPath + "/" + PERSISTENT_DATA_FILENAME);
            _persistentData.Load ();

            Tracking.Tracking.onSessionEnd = OnSessionEnd;
            Tracking.Tracking.onSessionStart = OnSessionStart;

            Tracking.Tracking.AddParameterProvider (_standardParams);

            TrackFunnel(FunnelConstants.INIT_START);

            Tracking.Tracking.TrackIadInstall();
            
            gameObject.AddComponent<TrackingLifeCycleDispatcher>();
        }

        private void Start ()
        {
            Tracking.Tracking.roundTracker.StartLifecycle (Tracking.Tracking.persistentDataPath);
        }
        
        private bool OnSessionStart(Dictionary<string, object> data)
        {
            // Returns false without touching data while the player or episode manager has not been
            // injected.
            if (_player == null || _episodeManager == null) {
                return false;
            }

            _maxPlayableSceneNumberAtSessionStart = GetCurrentMaxPlayableSceneNumber();

            AddNotificationInfoToData(data);
            AddBadgesProgress(data);

            return true;
        }

        private void AddNotificationInfoToData(Dictionary<string, object> data)
        {
            if (NotificationHelper.WasAppStartedFromNotification())
            {
                data["source"] = NotificationHelper.GetNotificationIdForAppStart().ToString();
            }
            else
            {
                // Writing null keeps the key present, so every session start carries a source
                // entry.
                data["source"] = null;
            }
        }

        private void AddBadgesProgress(Dictionary<string, object> data)
        {
            // Sums Mastery over every scene of every episode progress. Example: one episode with
            // masteries 3 and 2 plus another with 1 gives stars_t 6.
            var badgesCount = _player.EpisodeProgresses.SelectMany(ep => ep.Value.SceneProgress).Select(sp => sp.Mastery).Sum();
            data["stars_t"] = badgesCount;
        }

        private bool OnSessionEnd(Dictionary<string, object> data)
        {
            if (_player == null || _episodeManager == null) {
                return false;
            }

            data["rounds_s"] = _roundsPlayedInSession;
            data["rounds_t"] = _persistentData.data.roundsPlayedTotal;

            data["startlvl"] = _maxPlayableSceneNumberAtSessionStart;
            data["lvl"] = GetCurrentMaxPlayableSceneNumber();

            // Whole seconds since the tracker's session start; the int cast drops the fraction.
            int duration = (int) (Time.UtcNow () - Tracking.Tracking.sessionTracker.SessionStart).TotalSeconds;
            data["duration"] = duration;

            return true;
        }

        public void TrackSceneStart (GameState gameState)
        {
            var gameModel = gameState.HOGameModel;

            // The breadcrumbs are recorded before Scene is dereferenced, so a null model or scene
            // still leaves a trail.
            ErrorAnalytics.AddBreadcrumb("TrackSceneStart|gameModel:" + gameModel);
            ErrorAnalytics.AddBreadcrumb("TrackSceneStart|gameModel.Scene:" + gameModel.Scene);

            Scene scene = gameModel.Scene;
            
            int runningSceneNumber = GetRunningSceneNumber (scene);

            Tracking.Tracking.roundTracker.TrackStartOfRound (runningSceneNumber, scene.CompleteId, new Dictionary<string, object> {
                {"tot_score", scene.Progress.TotalScore},
                {"hi_score", scene.Progress.Highscore},
                {"stars", scene.Progress.Mastery},
                {"stars_l", scene.MaxPossibleMastery},
                {"obj", gameModel.HiddenObjectsToFind.Count},
                {"origin", (int)gameState.TrackingStartOfRoundOrigin},
            });
        }

        public void TrackSceneEnd (HOGameModel gameModel, RoundTracker.RoundOutcome outcome)
        {
            // Both counters are updated and written to disk before the round event is sent.
            _roundsPlayedInSession++;
            _persistentData.data.roundsPlayedTotal++;
            _persistentData.Write ();

            Scene scene = gameModel.Scene;
            int runningSceneNumber = GetRunningSceneNumber (scene);

            // Up to three rewards are reported, with empty slots filled by PlayerItem.None and 0;
            // rewards beyond the third are not sent. stars_r is the mastery gained in this round.
            Tracking.Tracking.roundTracker.TrackEndOfRound (runningSceneNumber, scene.CompleteId, gameModel.LastPlayScore, outcome, new Dictionary<string, object> {
                {"score_t", gameModel.TimeScore},
                {"score_a", gameModel.AccuracyScore},
                {"score_m", gameModel.ScoreMultiplier},
                {"misses", gameModel.MissedClicks},
                {"hints_u", gameModel.HintsUsed},
                {"shints_u", gameModel.SuperHintsUsed},
                {"tot_score", scene.Progress.TotalScore},
                {"is_high", gameModel.IsHighScore},
                {"r_type", (int) ((gameModel.Rewards.Count > 0) ? gameModel.Rewards [0].Type : PlayerItem.None) },
                {"r_amount", (gameModel.Rewards.Count > 0) ? gameModel.Rewards [0].Value : 0 },
                {"r_type2", (int) ((gameModel.Rewards.Count > 1) ? gameModel.Rewards [1].Type : PlayerItem.None) },
                {"r_amount2", (gameModel.Rewards.Count > 1) ? gameModel.Rewards [1].Value : 0 },
                {"r_type3", (int) ((gameModel.Rewards.Count > 2) ? gameModel.Rewards [2].Type : PlayerItem.None) },
                {"r_amount3", (gameModel.Rewards.Count > 2) ? gameModel.Rewards [2].Value : 0 },
                {"stars_r", scene.Progress.Mastery - gameModel.StartingMastery},
            });
        }

        public void TrackEpisodeStart ()
        {
            Tracking.Tracking.Track("episode_start");
        }

        public void TrackEpisodeComplete (IEnumerable<string> sceneCompleteIds)
        {
            int triesInEpisode = 0;
            // Sums tries for each scene id; an empty sequence gives e_rounds 0.
            foreach (var sceneCompleteId in sceneCompleteIds)
            {
                triesInEpisode += Tracking.Tracking.roundTracker.GetTriesForLevel (sceneCompleteId);
            }

            Tracking.Tracking.Track("episode_complete", new Dictionary<string, object>
            {
                {"e_rounds", triesInEpisode}
            });
        }

        public void TrackTaskCompleted (ITask task, GameState gameState)
        {
            // Task rewards are stored by assignment, so a repeated type keeps only its last value.
            var rewardsByType = new Dictionary<PlayerItem, int>();
            for (int i=0;i< task.Rewards.Count;i++)
                rewardsByType[task.Rewards[i].Type] = task.Rewards[i].Value;

            if (gameState.HOGameModel != null)
            {
                // Badge rewards from the round are left out; other reward types are added to any
                // task amount of the same type.
                var nonBadgeRewards = gameState.HOGameModel.Rewards.Where (reward => reward.Type != PlayerItem.Badge).ToArray ();
                for (int i = 0; i < nonBadgeRewards.Length; i++)
                {
                    if (rewardsByType.ContainsKey (nonBadgeRewards [i].Type)) {
                        rewardsByType [nonBadgeRewards [i].Type] += nonBadgeRewards [i].Value;
                    } else {
                        rewardsByType [nonBadgeRewards [i].Type] = nonBadgeRewards [i].Value;
                    }
                }
            }

            if (gameState.PuzzleGameModel != null)
            {
                // Puzzle energy is merged only when it is positive.
                if (gameState.PuzzleGameModel.EnergyReward > 0)
                {
                    if (rewardsByType.ContainsKey(PlayerItem.Energy))
                    {
                        rewardsByType[PlayerItem.Energy] += gameState.PuzzleGameModel.EnergyReward;
                    }
                    else
                    {
                        rewardsByType[PlayerItem.Energy] = gameState.PuzzleGameModel.EnergyReward;
                    }
                }
            }

            TrackingOrigin origin = gameState.TrackingTaskCompletedOrigin;

            var trackingParams = new Dictionary<string, object>
            {
                {"task_id", task.CompleteId},
                {"stars", task.BadgesCost},
                {"origin", (int) origin}
            };

            // The dictionary's key order decides which reward lands in r_type, r_type2 and
            // r_type3.
            for (int i = 0; i < rewardsByType.Count; i++)
            {
                string s = string.Empty;

                // A fourth distinct reward type logs a warning and returns before Track, so no
                // task_completed event is sent.
                if (i > 2)
                {
                    Log.Warning("Too many rewards to log!",
                        "Player is not supposed to receive more than 3 Rewards at the same time!", null);

                    return;
                }

                // The first reward uses unsuffixed keys, and later ones take suffixes: i=1 gives
                // r_type2 and i=2 gives r_type3.
                if (i > 0)
                {
                    s = (i + 1).ToString();
                }
                trackingParams["r_type" + s] = rewardsByType.Keys.ElementAt(i);
                trackingParams["r_amount" + s] = rewardsByType.Values.ElementAt(i);
            }


            Tracking.Tracking.Track("task_completed", trackingParams);
        }

        public void TrackTimerTaskTimeSkipped (ITimedTask task, int skipCost)
        {
            Tracking.Tracking.Track("tasktimer_skipped", new Dictionary<string, object> {
                {"task_id", task.CompleteId},
                {"time_l", task.Progress.TimeSpanTillCompletion.TotalMinutes},
                {"paid", skipCost}
            });
        }

        /// <summary>
        /// funnel tracking
        /// </summary>
        public int TrackFunnel (FunnelStep step)
        {
            // Example: with a last step of 4, step 3 is skipped unless
            // trackEvenWhenAlreadyPastStep is set. A forced step also overwrites lastFunnelStep,
            // so it can lower the stored value.
            if (_persistentData.data.lastFunnelStep < step.number || step.trackEvenWhenAlreadyPastStep) {
                Tracking.Tracking.Track ("funnel", new Dictionary<string, object> {
                    { "step_n", step.number },
                    { "step_d", step.identifier }
                });
                _persistentData.data.lastFunnelStep = step.number;
                _persistentData.Write ();
            }

            // Returns the stored step whether or not this call sent an event.
            return _persistentData.data.lastFunnelStep;
        }

        public void TrackInGamePurchase (PlayerItem playerItem, int price, int amount)
        {
            var dict = new Dictionary<string, object> {
                {"rlvl", GetCurrentMaxPlayableSceneNumber()},
                {"item", playerItem.ToString()},
                {"quantity", amount},
                {"price", price}
            };

            // The session tracker adds its parameters to the same dictionary before the purchase
            // event is sent.
            Tracking.Tracking.sessionTracker.AddParameters (dict);
            Tracking.Tracking.Track ("purchase", dict);
        }

        /// <summary>
        /// get tracking data to manual track payments
        /// </summary>
        public Dictionary<string, string> GetPaymentTrackingData (ShopEntry shopItem)
        {
            var data = new Dictionary<string, object> ();
            // Starts from the same standard parameters as regular events, then adds product,
            // progress and funnel values, then session and base parameters, each able to overwrite
            // earlier keys.
            _standardParams.AddParameters (data);

            if (shopItem != null)
            {
                AddProductData(data, shopItem);
            }

            data["rounds_t"] = _persistentData.data.roundsPlayedTotal;

            data["startlvl"] = _maxPlayableSceneNumberAtSessionStart;
            data["rlvl"] = GetCurrentMaxPlayableSceneNumber();

            data["mfs"] = _persistentData.data.lastFunnelStep;

            Tracking.Tracking.sessionTracker.AddParameters (data);
            Tracking.Tracking.baseParameters.AddParameters (data);

            var eventData = new Dictionary<string, string>();

            foreach (var pair in data)
            {
                // Every value is converted to a string, and null values such as a null source
                // become empty strings.
                eventData [pair.Key] = pair.Value != null ? pair.Value.ToString() : string.Empty;
            }

            return eventData;
        }

        public void TrackEvent (string eventType, params object[] eventValues)
        {
            Dictionary<string, object> customParams = new Dictionary<string, object>();

            // Keys are numbered from 1. Example: TrackEvent("x", 5, 7) sends type1=x, type2=5 and
            // type3=7.
            int parameterIndex = 1;

            customParams.Add ("type"+parameterIndex, eventType);
            parameterIndex++;

            for (int i = 0; i < eventValues.Length; i++)
            {
                customParams.Add ("type" + parameterIndex, eventValues[i]);
                parameterIndex++;
            }

            Tracking.Tracking.Track("event", customParams);
        }

        private void AddProductData(Dictionary<string, object> data, ShopEntry shopItem)
        {
            data["item"] = shopItem.playerItem.ToString();
            data["quantity"] = shopItem.amount;
            data["price"] = shopItem.product.priceAmount;
            data["currency"] = shopItem.product.currencyCode;
        }

        // The "running scene number" is not in the model, but this is how the old wrapper implemented tracking and switching to the
        // Alsanor Tracking library would break hive/mad mountain, so we need to add it artificially
        private int GetRunningSceneNumber (Scene scene)
        {
            // Example: if SCENES_PER_EPISODE were 10, scene 3 in the episode at index 2 would give
            // 23.
            return scene.Number + _episodeManager.GetEpisodeIndex (scene.Episode.Id) * GameConstants.SCENES_PER_EPISODE;
        }

        // The "running scene number" is not in the model, but this is how the old wrapper implemented tracking and switching to the
        // Alsanor Tracking library would break hive/mad mountain, so we need to add it artificially
        private int GetCurrentMaxPlayableSceneNumber ()
        {
            try
            {
                int maxPlayableSceneNumber = 0;
                EpisodeProgress lastEpisodeProgress = null;

                // If the current episode has no progress entry, the in-episode count stays 0.
                if (_player.EpisodeProgresses.TryGetValue(_player.CurrentEpisodeId, out lastEpisodeProgress))
                {
                    maxPlayableSceneNumber = lastEpisodeProgress.PlayableScenes;
                }

                // The episode index here comes from LastEpisodeId, while the in-episode count
                // comes from CurrentEpisodeId.
                return _episodeManager.GetEpisodeIndex(_player.LastEpisodeId) * GameConstants.SCENES_PER_EPISODE + maxPlayableSceneNumber;
            }
            catch (Exception e)
            {
                // Any exception is logged and the method returns 0; the message shows <NULL> when
                // the player has no episode ids.
                Log.Warning(e, "Exception happened when retrieving max playable scene number (player.LastEpisodeId: " + (_player.AllEpisodeIds.IsNullOrEmptyCollection() ? "<NULL>" : _player.LastEpisodeId) + ")", null);

                return 0;
            }
        }
    }
}
