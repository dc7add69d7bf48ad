/*
 * Prepares the current dialogue for display by loading every character who speaks in it and its
 * background, then handing both to the dialogue view through SetupDialogueViewSignal. Character
 * data and a scene background arrive through loader callbacks, so the command retains itself and
 * lets each callback call CheckCharacterAndBackgroundLoaded. That check passes only once
 * _backgroundSprites has been set and every requested character entry is filled, and the command
 * releases itself after dispatching. A dialogue with no lines skips all loading and signals
 * completion straight away.
 */
namespace Alsanor.HiddenGame.Controller.Dialogues
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Alsanor.HiddenGame.Constants;
    using Alsanor.HiddenGame.Model.Characters;
    using Alsanor.HiddenGame.Model.HOGame.Layout;
    using Alsanor.HiddenGame.Model.Player.Progress;
    using Alsanor.HiddenGame.Model.Player.Setting;
    using Alsanor.HiddenGame.Model.UI;
    using UnityEngine;
    public class InitDialogueCommand : strange.extensions.command.impl.Command
    {
        /// <summary>
        /// Maps each speaker id to its loaded data, comparing keys without regard to case; a null
        /// value means the data was requested but has not arrived yet.
        /// </summary>
        private Dictionary<string, CharacterData> _characters = new Dictionary<string, CharacterData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Stays null until the background is resolved; an empty list means the dialogue has no
        /// background but still counts as ready.
        /// </summary>
        private List<LayerSprite> _backgroundSprites;

        [Inject]
        public UIFlowModel UIFlowModel { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public SetupDialogueViewSignal SetupDialogueViewSignal { get; set; }

        [Inject]
        public DialogueCompletedSignal DialogueCompletedSignal { get; set; }

        [Inject]
        public ILoaderService LoaderService { get; set; }

        [Inject]
        public ShowDiskErrorPopUpSignal ShowDiskErrorPopUpSignal { get; set; }

        public override void Execute()
        {
            this.LoadDialogue(this.Player.CurrentDialogue);
        }

        private void LoadDialogue(Dialogue dialogue)
        {
            // A null or empty line collection ends the dialogue at once, without retaining the
            // command or loading anything.
            if (dialogue.Lines.IsNullOrEmptyCollection())
            {
                this.DialogueCompletedSignal.Dispatch();
            }
            else
            {
                // Retain keeps the command alive while loads are pending; SetupDialogueScene
                // releases it once everything is in place.
                this.Retain();
                // Speakers are requested before the background, so any readiness check they
                // trigger early finds _backgroundSprites null and does nothing.
                this.LoadSpeakers(dialogue);
                this.LoadBackground(dialogue);
            }
        }

        private void LoadBackground(Dialogue dialogue)
        {
            if (!String.IsNullOrEmpty(dialogue.Background))
            {
                // A scene id is loaded asynchronously, and the return skips the check here because
                // SceneBackgroundLoaded runs it when the data arrives.
                if (GameConstants.IsSceneId(dialogue.Background))
                {
                    this.LoaderService.LoadSceneBackground(this.Player.CurrentEpisode.FindItem<Scene>(dialogue.Background), SceneBackgroundLoaded);
                    return;
                }
                else
                {
                    // Any other name is read as a sprite from Resources and wrapped in one layer
                    // at the origin with the sprite's pixel size; a 1024x768 sprite gives a 1024
                    // by 768 layout at 0,0,0.
                    var backgroundSprite = Resources.Load<Sprite>(DataConstants.GetDialogueBackgroundSpritePath(dialogue.Background));
                    var layerLayout = new LayerLayout(
                        backgroundSprite.name, 0, 0, 0,
                        (int)backgroundSprite.rect.width, (int)backgroundSprite.rect.height);

                    this._backgroundSprites = new List<LayerSprite>();
                    this._backgroundSprites.Add(new LayerSprite(layerLayout, backgroundSprite));
                }
            }
            else
            {
                // No background name gives an empty sprite list, which satisfies the readiness
                // check.
                this._backgroundSprites = new List<LayerSprite>();
            }

            this.CheckCharacterAndBackgroundLoaded();
        }

        private void LoadSpeakers(Dialogue dialogue)
        {
            foreach (DialogueLine line in dialogue.Lines)
            {
                // Slots 0 and 1 form one side and slots 2 and up the other, and a speaker shows
                // its back only when it sits on the side opposite the active speaker. With
                // ActiveSpeakerIndex 1, slots 0 and 1 get false and slots 2 and 3 get true; with
                // index 3 it is the reverse.
                for (int i = 0; i < line.Speakers.Length; i++)
                {
                    if(line.Speakers[i] != null)
                        line.Speakers[i].showBack = !(((line.ActiveSpeakerIndex < 2 && i < 2) || (line.ActiveSpeakerIndex >= 2 && !(i < 2))));
                }

                foreach (Speaker speaker in line.Speakers)
                {
                    if (speaker == null || String.IsNullOrEmpty(speaker.Id))
                    {
                        continue;
                    }

                    // Ids are collected across all lines, so a character speaking many times, or
                    // under ids that differ only in case, is requested only once.
                    if (!this._characters.ContainsKey(speaker.Id))
                    {
                        this._characters[speaker.Id] = null;
                    }
                }
            }

            // With no speakers there is nothing to wait for, but the background is still unset at
            // this point, so LoadBackground makes the final check.
            if (this._characters.Keys.IsNullOrEmptyCollection())
            {
                this.CheckCharacterAndBackgroundLoaded();
            }
            else
            {
                // The keys are copied to a list first because a callback that returns
                // synchronously writes into _characters while the loop is still running.
                this._characters.Keys.ToList().ForEach(cId => {
                            this.LoaderService.LoadCharacterData(cId, this.Player.CurrentEpisode, CharacterDataLoaded);
                        });
            }
        }

        private void CharacterDataLoaded(CharacterData characterData)
        {
            // A missing result shows the disk error popup listing all requested ids, then throws,
            // so the view is never set up.
            if (characterData == null)
            {
                var ex = new Exception("CharacterData could not be loaded for one of these characters: " + AlsanorDebug.EnumerableToString(this._characters.Keys));
                this.ShowDiskErrorPopUpSignal.Dispatch(ex);

                throw ex;
            }

            // The entry is keyed by the loaded data's name, so it only fills a requested slot when
            // that name matches a speaker id, ignoring case.
            this._characters[characterData.name] = characterData;
            this.CheckCharacterAndBackgroundLoaded();
        }

        private void SceneBackgroundLoaded(SceneBackground sceneBackground)
        {
            if (sceneBackground == null)
            {
                var ex = new Exception("SceneBackground could not be loaded for " + this.Player.CurrentDialogue.Background);
                this.ShowDiskErrorPopUpSignal.Dispatch(ex);

                throw ex;
            }

            // The base layers are copied into a new list, and the blocker layers are added only
            // while the scene has not been expanded.
            this._backgroundSprites = new List<LayerSprite>(sceneBackground.BackgroundLayerSprites);
            var scene = this.Player.CurrentEpisode.FindItem<Scene>(sceneBackground.GetSceneIdWithoutEpisodeId());
            if (!scene.Progress.Expanded)
            {
                this._backgroundSprites.AddRange(sceneBackground.BlockerLayerSprites);
            }

            this.CheckCharacterAndBackgroundLoaded();
        }

        private void CheckCharacterAndBackgroundLoaded()
        {
            // All is true on an empty dictionary, so a dialogue without speakers waits only for
            // the background.
            if (this._backgroundSprites != null && this._characters.All(kvp => kvp.Value != null))
            {
                this.SetupDialogueScene();
            }
        }

        private void SetupDialogueScene()
        {
            this.SetupDialogueViewSignal.Dispatch(this.Player.CurrentDialogue, this._characters, this._backgroundSprites);
            this.Release();
        }
    }
}
