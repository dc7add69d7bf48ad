/*
 * Makes EpisodeId the player's current episode. If it already is current, nothing happens.
 * Otherwise the old episode's save state is synced, its assets are unloaded and animation state is
 * cleared. The command then retains itself while the loader loads the episode, and the load
 * callback prepares the episode in a fixed order. It links timed tasks to the time service,
 * attaches or creates progress, applies task overrides, starts background loads, finishes the
 * episode if no story tasks are open, and finally makes it current, which releases the command.
 * Localization for the episode is requested right after the load call, without waiting for the
 * callback.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service.Configuration;
using System.Linq;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class SetCurrentEpisodeCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public Model.Player.Progress.Player Player {
            get;
            set;
        }

        [Inject]
        public IStorageService StorageService {
            get;
            set;
        }

        [Inject]
        public ILoaderService LoaderService {
            get;
            set;
        }

        [Inject]
        public ITrackingService TrackingService {
            get;
            set;
        }

        [Inject]
        public EpisodeMasteryConfigManager EpisodeMasteryConfigManager {
            get;
            set;
        }

        [Inject]
        public GameState GameState {
            get;
            set;
        }

        [Inject]
        public AddPostStoryTasksSignal AddPostStoryTasksSignal {
            get;
            set;
        }

        [Inject]
        public ITimeService TimeService {
            get;
            set;
        }

        [Inject]
        public string EpisodeId {
            get;
            set;
        }

        [Inject]
        public ForceSyncCurrentSaveStateSignal ForceSyncCurrentSaveStateSignal {
            get;
            set;
        }

        [Inject]
        public CurrentEpisodeWasChangedSignal CurrentEpisodeWasChangedSignal {
            get;
            set;
        }

        [Inject]
        public TaskOverridesConfigManager TaskOverridesConfigManager {
            get;
            set;
        }

        //--------------------------------------------------

        public override void Execute ()
        {
            AlsanorDebug.Trace("set " + EpisodeId);

            if (Player.CurrentEpisode != null) {
                // current gameplay already is this episode - nothing to do
                if (Player.CurrentEpisode.Id == EpisodeId) {
                    return;
                }
                // else: reset gameplay to give holding commands a chance to save their data
                ForceSyncCurrentSaveStateSignal.Dispatch ();
                Player.CurrentEpisode.UnloadAssets ();
                GameState.ClearAnimationStateVariables ();
            }

            // Retain keeps the command alive after Execute returns. The matching Release is at the
            // end of SetEpisodeAsCurrentEpisode, inside the load callback.
            Retain ();

            // InitEpisodeProgress must run before FinishEpisodeIfStoryDone, because the latter
            // reads episode.Progress. SetEpisodeAsCurrentEpisode comes last because it calls
            // Release.
            LoaderService.LoadEpisode (EpisodeId, episode => {

                LinkTimeServiceToTimerTasks (episode);
                InitEpisodeProgress (episode);
                ApplyTaskOverrides (episode);
                StartLoadSceneBackgrounds (episode);
                FinishEpisodeIfStoryDone (episode);

                SetEpisodeAsCurrentEpisode (episode);     

                CurrentEpisodeWasChangedSignal.Dispatch(EpisodeId);
            }, true);

            // This runs straight after the load is requested, so it may happen before the callback
            // above has run.
            Model.Localization.Localization.LoadEpisode (EpisodeId);
        }

        //--------------------------------------------------

        private void ApplyTaskOverrides(Episode episode) {
            // Overrides are applied to every task of the episode after its progress has been
            // attached.
            foreach (ITask task in episode.Tasks) {
                TaskOverridesConfigManager.ApplyOverridesToTask(task);
            }
        }

        private void InitEpisodeProgress(Episode episode) {
            EpisodeProgress episodeProgress = null;
            // A stored progress means the player has played this episode before. That progress is
            // attached, and a finished episode additionally triggers AddPostStoryTasksSignal.
            if (Player.EpisodeProgresses.TryGetValue(episode.Id, out episodeProgress) == true) {
                // if episode was loaded
                // before: player has started it before (existing episodeProgress)
                // now: progress need to be set to the loaded episode 
                episode.SetProgressAndTriggerRelinkOfSubProgresses(episodeProgress);

                AssignMasteryScoreRequirementsToScenes(episode);
                if (episodeProgress.IsFinished) {
                    AddPostStoryTasksSignal.Dispatch (episode);
                }
            } else {
                // there is no existing progress data for the episode: new episode was started
                AssignMasteryScoreRequirementsToScenes(episode);
                // For a new episode, the episode's own progress object is stored under its id, so
                // later loads find it through the TryGetValue branch.
                Player.EpisodeProgresses[episode.Id] = episode.Progress;
            }
        }

        private void AssignMasteryScoreRequirementsToScenes(Episode episode) {
            // Requirements are looked up by scene id for every scene found in the episode.
            var masteryScores = EpisodeMasteryConfigManager.GetMasteryScoreRequirementsEntryForEpisode(episode.Id);

            foreach(Scene scene in episode.FindAllItems<Scene>()) {
                scene.MasteryScoreRequirements = masteryScores[scene.Id];

                // Mastery never goes down. With calculated 3 and stored 5 the value stays 5; with
                // calculated 7 and stored 5 it becomes 7.
                int maxMastery = System.Math.Max(scene.Progress.CalculatedMastery, scene.Progress.Mastery);
                scene.Progress.Mastery = maxMastery;
            }
        }

        private void LinkTimeServiceToTimerTasks(Episode episode) {
            // Each timed task's progress gets the shared TimeService.
            foreach (var timerTask in episode.FindTasks<ITimedTask> ()) {
                timerTask.Progress.LinkTimeService (TimeService);
            }
        }

        private void StartLoadSceneBackgrounds(Episode episode) {
            // Low-RAM devices skip background preloading entirely.
            if (Android.AndroidMemoryMonitor.LowRamDevice) return;

            // Only backgrounds of scenes already discovered are loaded.
            var loadedScenes = episode.FindAllItems<Scene> ().Where (s => s.Progress.Discovered);
            foreach (var scene in loadedScenes) {
                LoaderService.LoadSceneBackground (scene);
            }
        }

        private void FinishEpisodeIfStoryDone(Episode episode) {
            // An episode that is already finished is not finished again, so its original finish
            // time is kept.
            if (!episode.HasOpenStoryTasks && !episode.Progress.IsFinished) {
                episode.Progress.Finish (TimeService.CurrentTime);
            }
        }

        private void SetEpisodeAsCurrentEpisode(Episode episode) {
            // The comparison is made before CurrentEpisode is assigned on the next line.
            bool isNewEpisodeSession = Player.CurrentEpisodeId != episode.Id;

            Player.CurrentEpisode = episode;

            if (isNewEpisodeSession) {
                TrackingService.TrackEpisodeStart ();
                ForceSyncCurrentSaveStateSignal.Dispatch ();
            } else if (Player.NumTotalSessions == 1) { // first load after player started HIDDEN
                TrackingService.TrackEpisodeStart ();
            }

            // Ends the command retained in Execute. CurrentEpisodeWasChangedSignal is dispatched
            // after this call returns.
            Release ();
        }
    }
}
