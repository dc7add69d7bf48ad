namespace Alsanor.HiddenGame.Views.Dialogues
{
    using Android;
    using Common;
    using Constants;
    using Controller;
    using Model.HOGame.Layout;
    using Model.UI;
    using Model;
    using Model.Characters;
    using Model.Player.Progress;
    using Model.Player;
    using strange.extensions.context.api;
    using System.Collections.Generic;
    using UnityEngine;
    using Model.Player.Setting;
    using Setup;

    /// <summary>
    /// Handles the signals and events related to dialogue sequences
    /// </summary>
    public class DialogueSceneMediator : strange.extensions.mediation.impl.Mediator
    {
        /// <summary>
        /// The dialogue view
        /// </summary>
        [Inject]
        public DialogueSceneView View { get; set; }

        /// <summary>
        /// The player
        /// </summary>
        [Inject]
        public Player Player { get; set; }

        /// <summary>
        /// The setup dialogue view signal
        /// </summary>
        [Inject]
        public SetupDialogueViewSignal SetupDialogueViewSignal { get; set; }

        /// <summary>
        /// The add dialogue choice signal
        /// </summary>
        [Inject]
        public AddDialogueChoiceSignal AddDialogueChoiceSignal { get; set; }

        /// <summary>
        /// The context view
        /// </summary>
        [Inject(ContextKeys.CONTEXT_VIEW)]
        public GameObject ContextView { get; set; }

        /// <summary>
        /// The dialogue completed signal
        /// </summary>
        [Inject]
        public DialogueCompletedSignal DialogueCompletedSignal { get; set; }

        /// <summary>
        /// PlaySFX signal
        /// </summary>
        [Inject]
        public PlaySFXSignal PlaySFXSignal { get; set; }

        /// <summary>
        /// The game settings
        /// </summary>
        [Inject]
        public GameSettings GameSettings { get; set; }

        /// <summary>
        /// The track funnel signal
        /// </summary>
        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { get; set; }

        /// <summary>
        /// The game state
        /// </summary>
        [Inject]
        public GameState GameState { get; set; }

        /// <summary>
        /// The context started signal used to know when to start listening to screen taps
        /// </summary>
        [Inject]
        public ContextStartedSignal ContextStartedSignal { get; set; }

        /// <summary>
        /// The dialogue
        /// </summary>
        private Dialogue _dialogue;

        /// <summary>
        /// The dictionary that relates each speaker id with its data
        /// </summary>
        private Dictionary<string, CharacterData> _speakerDataDict = new Dictionary<string, CharacterData>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The index of the current dialogue line
        /// </summary>
        private int _index = -1;

        /// <summary>
        /// The _showing options
        /// </summary>
        private bool _showingOptions;

        /// <summary>
        /// The _revealing text
        /// </summary>
        private bool _revealingText;

        /// <summary>
        /// Gets the current dialogue line.
        /// </summary>
        /// <value>The current line.</value>
        private DialogueLine CurrentLine
        {
            get
            {
                // Valid only while _index is between 0 and Lines.Count - 1; reading it before the
                // first tap (_index is -1) or after the last line throws.
                return _dialogue.Lines[_index];
            }
        }

        /// <summary>
        /// Called when view is registered
        /// </summary>
        public override void OnRegister()
        {
            // Init must run before the listeners below, because it wires the view's buttons and
            // speaker-group events that feed these signals.
            View.Init();

            View.OptionsSignal.AddListener(HandleOptionSelected);
            View.FinishedTextRevealSignal.AddListener(HandleFinishedTextRevealing);
            View.SkippedSignal.AddListener(HandleSkip);
            View.OnMovedCharacterOut += HandleMovedCharacterOut;
            View.OnMovedCharacterIn += HandleMovedCharacterIn;
            View.ToggleSkipButton = GameSettings.DebugUnlocked;

            // The view stays hidden until SetupDialogueView supplies a dialogue; StartDialogue
            // activates it again.
            View.gameObject.SetActive(false);

            SetupDialogueViewSignal.AddListener(SetupDialogueView);

            ContextStartedSignal.AddListener(HandleContextStarted);

            BackButtonView.PushBackButtonHandler(HandleBackButton);
        }

        private void HandleContextStarted(HiddenBaseContext context)
        {
            if (context.MainView == MainView.DialogueScene)
            {
                // Taps are only handled once the dialogue scene's own context has started, so a
                // tap before then cannot advance a dialogue that has not been set up.
                View.ScreenTappedSignal.AddListener(OnTapped);
            }
        }

        /// <summary>
        /// Called when the view is removed
        /// </summary>
        public override void OnRemove()
        {
            // The view signals added in OnRegister are not removed here; only the C# events and
            // the injected signals are.
            View.OnMovedCharacterOut -= HandleMovedCharacterOut;
            View.OnMovedCharacterIn -= HandleMovedCharacterIn;

            SetupDialogueViewSignal.RemoveListener(SetupDialogueView);
            ContextStartedSignal.RemoveListener(HandleContextStarted);

            BackButtonView.PopBackButtonHandler(HandleBackButton);

            base.OnRemove();
        }

        private void HandleBackButton()
        {
        }

        /// <summary>
        /// Setups the view.
        /// </summary>
        /// <param name="dialogue">The dialogue.</param>
        /// <param name="characters">The characters.</param>
        /// <param name="backgroundSprites"></param>
        private void SetupDialogueView(
            Dialogue dialogue,
            Dictionary<string, CharacterData> characters,
            List<LayerSprite> backgroundSprites
            )
        {
            // Listening stops after the first setup, so each mediator runs a single dialogue; a
            // second dispatch is ignored.
            SetupDialogueViewSignal.RemoveListener(SetupDialogueView);
            _dialogue = dialogue;
            _speakerDataDict = characters;

            View.SetSceneBackground(backgroundSprites);

            StartDialogue();
        }

        /// <summary>
        /// Called after the new dialogue data has been setup
        /// </summary>
        private void StartDialogue()
        {
            View.gameObject.SetActive(true);
            // The first call moves _index from -1 to 0 and shows line 0; no funnel event is sent
            // for the -1 state.
            OnTapped();
        }

        /// <summary>
        /// Handles the Option selected situation.
        /// </summary>
        /// <param name="index">The index of the option chosen.</param>
        private void HandleOptionSelected(int index)
        {
            // A choice clicked while the prompt text is still revealing is ignored, and the
            // buttons stay up until the reveal finishes.
            if (!(_revealingText))
            {
                _showingOptions = false;
                // Records the choice before advancing, so a later line gated by
                // ShowOnlyInCaseOfOption can already see it.
                AddDialogueChoiceSignal.Dispatch(_dialogue.GetOptionFormat(index));

                OnTapped();
            }
        }

        /// <summary>
        /// Handles the Finished text revealing situation.
        /// </summary>
        private void HandleFinishedTextRevealing()
        {
            _revealingText = false;
        }

        /// <summary>
        /// Handle skip event
        /// </summary>
        private void HandleSkip()
        {
            FinishDialogue();
        }

        private void HandleMovedCharacterOut()
        {
            PlaySFXSignal.Dispatch("char_leave");
        }

        private void HandleMovedCharacterIn()
        {
            PlaySFXSignal.Dispatch("char_enter");
        }

        /// <summary>
        /// Called when player touches the center of the screen, progress the dialogue or finish it
        /// </summary>
        private void OnTapped()
        {
            if (_revealingText)
            {
                // The first tap during a reveal only completes the text; a second tap is needed to
                // advance.
                View.ForceFinishRevealing();
                return;
            }

            if (_showingOptions)
            {
                // While a choice is on screen, taps do nothing; only HandleOptionSelected can
                // advance.
                return;
            }

            if (0 <= _index)
            {
                var dialogueTrackingProgressKey = (GameState.TaskState < TaskState.before_complete_dialogue)
                                                            ? FunnelType.dialogue_start.ToString()
                                                            : FunnelType.dialogue_complete.ToString();
                // Reports the line just finished, numbered from 1. For example, when leaving line
                // 0 in the start dialogue, the key ends in ".1".
                TrackFunnelSignal.Dispatch(dialogueTrackingProgressKey + "." + (_index + 1), true);
            }

            _index++;

            // Stops the effect of the line being left. The upper bound also covers the step past
            // the last line, so the final line's effect is stopped before finishing.
            if (0 < _index && _index <= _dialogue.Lines.Count && _dialogue.Lines[_index - 1].playEffect != DialogueEffect.None)
            {
                View.StopEffect(_dialogue.Lines[_index - 1].playEffect);
            }

            if (_index < _dialogue.Lines.Count)
            {
                var line = CurrentLine;

                // A conditional line is skipped by recursing to the next line. Its funnel event is
                // still sent, and a long run of skipped lines adds stack depth.
                if (!string.IsNullOrEmpty(line.ShowOnlyInCaseOfOption)
                    && !Player.CurrentEpisode.Progress.ChoicesMade.Contains(Player.CurrentEpisode.Id + "." + line.ShowOnlyInCaseOfOption))
                {
                    OnTapped();
                    return;
                }

                _showingOptions = (line.Choice != DialogueLine.ChoiceType.None);

                var options = new List<string>();
                if (_showingOptions)
                {
                    // Localization keys take the form "ChoiceType.<choice>.A" and ".B"; the view
                    // shows at most as many options as it has buttons.
                    options.Add(Model.Localization.Localization.GetText(typeof(DialogueLine.ChoiceType).Name + "." + line.Choice + "." + "A", true));
                    options.Add(Model.Localization.Localization.GetText(typeof(DialogueLine.ChoiceType).Name + "." + line.Choice + "." + "B", true));
                }
                // Always called, including with an empty list, so the options panel from the
                // previous line is hidden.
                View.ShowOptions(options);

                Sprite clueSprite = null;

                // Episode icons are looked up by lower-cased name first; the default task icon
                // under Resources is the fallback. A null sprite hides the clue.
                if (!string.IsNullOrEmpty(line.Clue) && !Player.CurrentEpisode.Data.IconsDictionary.TryGetValue(line.Clue.ToLower(), out clueSprite))
                {
                    clueSprite = Resources.Load<Sprite>(DataConstants.GetDefaultTaskIconsPath(line.Clue.ToLower()));
                }

                    View.ShowClue(clueSprite);

                // Speakers, characterDatas and needsAnimation line up by slot index, so line.Speakers
                // sets the slot count.
                var characterDatas = new CharacterData[line.Speakers.Length];

                var needsAnimation = new bool[CurrentLine.Speakers.Length];
                // On the first line every slot stays false here; ShowSpeakers receives firstLine =
                // true for that case.
                if (0 < _index)
                {
                    var previousSpeakers = _dialogue.Lines[_index - 1].Speakers;

                    for (var i = 0; i < needsAnimation.Length; i++)
                    {
                        if (CurrentLine.Speakers[i] != null)
                        {
                            // A slot animates when its speaker is new or changed. previousSpeakers
                            // is indexed by the same slot, so it must be at least as long as the
                            // current array.
                            needsAnimation[i] = previousSpeakers[i] == null || previousSpeakers[i].Id != CurrentLine.Speakers[i].Id;

                            // Slots 0 and 1 are tied: a change in slot 1 also animates slot 0.
                            // Slots 2 and 3 are checked the other way round, and only when slot 3
                            // is filled.
                            if (i == 1 && needsAnimation[1] && !needsAnimation[0])
                            {
                                needsAnimation[0] = true;
                            }
                            if (i == 3 && !needsAnimation[3] && needsAnimation[2])
                            {
                                needsAnimation[2] = true;
                            }
                        }
                    }
                }

                for (var i = 0; i < characterDatas.Length; i++)
                {
                    // An id missing from the character dictionary leaves a null entry; lookups
                    // ignore case because of the dictionary's comparer.
                    if (line.Speakers[i] != null && _speakerDataDict.ContainsKey(line.Speakers[i].Id))
                    {
                        characterDatas[i] = _speakerDataDict[line.Speakers[i].Id];
                    }
                }

                View.ShowSpeakers(
                    line.Speakers,
                    line.ActiveSpeaker,
                    characterDatas,
                    needsAnimation,
                    line.playEffect,
                    Player.CurrentEpisodeId.IsBundledEpisode(),
                    _index == 0);

                // ShowOptions has already run, so the view picks the options text field when the
                // choice panel is active.
                View.ShowNextLine(Model.Localization.Localization.GetColoredText(_dialogue.GetLineLocaKey(_index)));

                // Set after ShowNextLine; the view's reveal Finished callback clears it.
                _revealingText = true;
            }
            else
            {
                FinishDialogue();
            }
        }

        /// <summary>
        /// Ends the dialogue.
        /// </summary>
        private void FinishDialogue()
        {
            View.ScreenTappedSignal.RemoveListener(OnTapped);
            
            // On a skip, the index moves forward to the next line that has a choice, and option 0
            // is recorded as its default answer. Only the first such line gets a choice.
            while (_index < _dialogue.Lines.Count)
            {
                if (_dialogue.Lines[_index].Choice != DialogueLine.ChoiceType.None)
                {
                    AddDialogueChoiceSignal.Dispatch(_dialogue.GetOptionFormat(0));
                    break;
                }
                _index++;
            }

            // In these two states completion is dispatched at once, without waiting for the
            // characters' exit animation. In every other state it waits for the animation to end.
            if (GameState.TaskState == TaskState.before_start_dialogue && !(Player.CurrentTask is FindClueInSceneTask) || GameState.TaskState == TaskState.before_complete_dialogue && Player.CurrentTask.SkipCompleteView)
            {
                View.MoveCharactersOut();
                DialogueCompletedSignal.Dispatch();
            }
            else
            {
                View.MoveCharactersOut(DialogueCompletedSignal.Dispatch);
            }
        }
    }
}
