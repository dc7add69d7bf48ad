/*
 * Shows either the start dialogue or the completion dialogue of the player's current task, chosen
 * by GameState.TaskState. When the dialogue has lines, the command stores it as the current
 * dialogue, listens for completion, switches the music, retains itself, fades to black, and only
 * then runs the base command to load the dialogue scene additively. Release is overridden so that
 * any release before completion is ignored. On completion, the command either fades to black again
 * before closing the view, or closes or releases at once.
 */
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player.Setting;
using System.Linq;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Dialogues
{
    public class BaseShowDialogueCommand : LoadAndRetainUntilContextStartedCommand
    {
        [Inject]
        public Model.Player.Progress.Player Player { get; set; }
        [Inject]
        public DialogueCompletedSignal DialogueCompletedSignal { get; set; }
        [Inject]
        public ShowMainMenuSignal ShowMainMenuSignal { get; set; }
        [Inject]
        public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { get; set; }
        [Inject]
        public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }
        [Inject]
        public LoadingFadeinCompletedSignal LoadingFadeinCompletedSignal { get; set; }
        [Inject]
        public Model.Player.GameState GameState { get; set; }

        protected override MainView MainView
        {
            get { return MainView.DialogueScene; }
        }

        protected override bool LoadAdditively
        {
            get { return true; }
        }

        /// <summary>
        /// This flag gates Release and is set only by HandleDialogueCompleted.
        /// </summary>
        private bool _dialogueCompleted;

        public override void Execute()
        {
            // Every state other than before_start_dialogue selects the completion dialogue.
            bool isStart = GameState.TaskState == Model.Player.TaskState.before_start_dialogue;

            Dialogue dialogue = isStart ? Player.CurrentTask.DialogueStart : Player.CurrentTask.DialogueComplete;

            // With no dialogue or no lines, nothing is retained or loaded, so the command ends
            // immediately.
            if (dialogue != null && !dialogue.Lines.IsNullOrEmptyCollection())
            {
                Player.CurrentDialogue = dialogue;
                this.DialogueCompletedSignal.AddListener(this.HandleDialogueCompleted);

                SwitchMusicForCertainTasks(isStart);

                this.Retain();
                // AddOnce defers the base scene load until the screen is black, and the listener
                // is dropped after it fires.
                LoadingFadeinCompletedSignal.AddOnce(base.Execute);
                ShowLoadingMenuSignal.Dispatch (LoadingState.FadeToBlack);
            }
        }

        protected override void HandleContextAction(Setup.HiddenBaseContext context)
        {
            // Only the context for the dialogue scene hides the main menu and reaches the base
            // handling; all other contexts are ignored.
            if (context.MainView == this.MainView)
            {
                ShowMainMenuSignal.Dispatch(false);
                base.HandleContextAction(context);
            }
        }

        private void SwitchMusicForCertainTasks(bool isStartDialogue)
        {
            // Cinematic tasks use their own variation. For puzzles, a timing puzzle can name
            // separate start and completion variations, and an empty name falls back to the
            // puzzle's general variation.
            if (Player.CurrentTask is CinematicTask)
            {
                var cinematicTask = (CinematicTask) Player.CurrentTask;
                PlayMusic(cinematicTask.VariationName);
            }
            else if (Player.CurrentTask.Item is Puzzle)
            {
                string name = null;
                if (Player.CurrentTask is TimingPuzzleTask)
                {
                    // The cast assumes that a TimingPuzzleTask always holds a TimingPuzzle item.
                    var puzzle = (TimingPuzzle) Player.CurrentTask.Item;
                    name = isStartDialogue ? puzzle.VariationStartName : puzzle.VariationCompleteName;
                }

                if (string.IsNullOrEmpty(name))
                {
                    var puzzle = Player.CurrentTask.Item as Puzzle;
                    name = puzzle.VariationName;
                }

                PlayMusic(name);
            }
        }

        private void PlayMusic(string name, string fallback = null)
        {
            // The name must match a non-null clip in the "Music" playlist. Otherwise the fallback
            // is used, which is null here, so the current music keeps playing.
            var songMatches = !string.IsNullOrEmpty(name)
                && MasterAudio.GrabPlaylist("Music", true).MusicSettings.Any(ms => ms.clip != null && ms.clip.name == name);

            var song = songMatches ? name : fallback;

            if (!string.IsNullOrEmpty(song) )
            {
                MasterAudio.TriggerPlaylistClip("Music", song);

                // The playlist source is set to loop after the clip is triggered.
                PlaylistController.InstanceByName("Music").CurrentPlaylistSource.loop = true;
            }
        }

        public override void Release()
        {
            // Releases requested before the dialogue completes are ignored, so the command stays
            // retained across the scene load.
            if (_dialogueCompleted)
            {
                base.Release();
            }
        }

        protected virtual void HandleDialogueCompleted()
        {
            this.DialogueCompletedSignal.RemoveListener(this.HandleDialogueCompleted);
          
            // The flag is set before the Release calls below, because the overridden Release would
            // otherwise ignore them.
            this._dialogueCompleted = true;

            // && binds tighter than ||. The fade path runs for a start dialogue whose task is not
            // a FindClueInSceneTask, or for a completion dialogue whose task skips the completion
            // view.
            if (GameState.TaskState == Model.Player.TaskState.before_start_dialogue && !(Player.CurrentTask is FindClueInSceneTask) ||
                GameState.TaskState == Model.Player.TaskState.before_complete_dialogue && Player.CurrentTask.SkipCompleteView)
            {
                this.LoadingFadeinCompletedSignal.AddListener(HandleLoadingFadeinCompleted);
                ShowLoadingMenuSignal.Dispatch (LoadingState.FadeToBlack);
            }
            else
            {
                if (Player.CurrentTask is FindClueInSceneTask)
                {
                    // A FindClueInSceneTask closes the dialogue view right away, without a fade.
                    CloseCurrentMainViewSignal.Dispatch();
                }

                this.Release();
            }
        }

        private void HandleLoadingFadeinCompleted()
        {
            this.LoadingFadeinCompletedSignal.RemoveListener(HandleLoadingFadeinCompleted);
            // The view is closed while the screen is black, and only then is the command released.
            CloseCurrentMainViewSignal.Dispatch();
            this.Release();
        }

    }
}
