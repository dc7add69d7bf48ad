/*
 * Draws the main menu's episode map. It places the scene buttons from the episode's map data,
 * highlights the scenes it is given, and runs per-button progress and status animations as
 * coroutines, announcing the end of each through SceneButtonsAnimationCompletedSignal. A flag
 * tracks whether a status-change animation is running so callers can ignore input meanwhile.
 * IsActive toggles the grandparent object, and DisableInput toggles the canvas raycaster.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Data;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.MainMenu
{
    public class MainMenuView : BaseView
    {
        [SerializeField]
        private GenericPopupView _popupSceneLocked;
        [SerializeField]
        private EpisodeMapView _episodeMap;

        public SceneButtonView[] SceneButtons { get { return _episodeMap.buttons; } }
        /// <summary>
        /// Returns null when no button carries the scene's Id.
        /// </summary>
        public SceneButtonView GetSceneButton (Scene scene) { return SceneButtons.FirstOrDefault (sbv => sbv.SceneId == scene.Id); }
        /// <summary>
        /// Fired once after either kind of animation ends; listeners attach per animation.
        /// </summary>
        public Signal SceneButtonsAnimationCompletedSignal = new Signal();

        private bool _animatingSceneStatusChange = false;

        public void ShowSceneProgressAnimation (HOGameModel hoGameModel, Action<int> onBadgeGained)
        {
            // First throws if no button matches the game's scene, so a button must already have
            // been assigned that SceneId by ShowEpisodeMap.
            var sceneButton = SceneButtons.First(sbv => sbv.SceneId == hoGameModel.Scene.Id);
            StartCoroutine (sceneButton.AnimateSceneProgress (hoGameModel, onBadgeGained, SendAnimationCompletedSignal));
        }

        public void ShowSceneStatusChangeAnimation (List<Scene> scenesToAnimate)
        {
            StartCoroutine(AnimateSceneStatusChangeAnimation(scenesToAnimate));
        }

        public bool IsAnimatingSceneStatusChange()
        {
            return _animatingSceneStatusChange;
        }

        private IEnumerator AnimateSceneStatusChangeAnimation(List<Scene> scenesToAnimate)
        {
            _animatingSceneStatusChange = true;
            // The button animations run together, so the wait is the longest duration; durations
            // of 0.5 and 1.2 seconds give a 1.2 second wait.
            float totalAnimationTime = 0f;
            foreach (Scene scene in scenesToAnimate)
            {
                SceneButtonView sceneButtonView = SceneButtons.FirstOrDefault(sbv => sbv.SceneId == scene.Id);
                if (sceneButtonView != null)
                {
                    totalAnimationTime = Mathf.Max(totalAnimationTime, sceneButtonView.AnimateSceneStatus (scene.Progress));
                }
                else
                {
                    // A scene with no button is skipped, and the other scenes still animate.
                    AlsanorDebug.LogWarning("No SceneButtonView found for " + scene.Id);
                }
            }

            yield return new WaitForSeconds (totalAnimationTime);
            _animatingSceneStatusChange = false;

            SendAnimationCompletedSignal ();
        }

        private void SendAnimationCompletedSignal() {
            SceneButtonsAnimationCompletedSignal.Dispatch ();
        }

        public bool IsActive
        {
            // Reads and writes the active state of the grandparent object, not of this view's own
            // object.
            get { return transform.parent.parent.gameObject.activeSelf; }
            set { transform.parent.parent.gameObject.SetActive(value); }
        }

        public void ShowEpisodeMap(Episode episode, float scaleFactor)
        {
            if (episode.Data == null)
            {
                // Returns before touching any button or the background, so the previous layout
                // stays in place.
                AlsanorDebug.LogError(string.Format("EpisodeData for Episode {0} null!", episode.Id));
                return;
            }

            var map = episode.Data.EpisodeMapData;

            // Scene Ids are sorted and paired with buttons by index. The loop stops at the
            // shortest of buttons, positions and scenes; with 10 buttons, 8 positions and 6
            // scenes, only the first 6 buttons are set and the rest keep their previous SceneId.
            var sceneIds = episode.FindAllItems<Scene>().OrderBy(s => s.Id).Select(s => s.Id).ToArray();

            for (int i = 0; i < SceneButtons.Length && i < map.sceneButtonPositions.Length && i < sceneIds.Length; i++)
            {
                var sceneButton = SceneButtons[i];
                sceneButton.SceneId = sceneIds[i];
                sceneButton.transform.localPosition = map.sceneButtonPositions[i] * scaleFactor;
            }

            _episodeMap.background.sprite = map.map;
        }
        public void HighlightScenButtons(IEnumerable<String> scenesToHighlight)
        {
            foreach (String sceneId in scenesToHighlight)
            {
                var sceneButton = Array.Find(SceneButtons, (b) => b.SceneId == sceneId);
                // Buttons that are inactive in the hierarchy, such as those hidden for missing
                // scenes, are not highlighted.
                if (sceneButton != null && sceneButton.gameObject.activeInHierarchy)
                {
                    sceneButton.Highlight();
                }
            }
        }

        public void DisableInput(bool state)
        {
            // Turning off the GraphicRaycaster stops pointer events from reaching this canvas's UI
            // elements.
            GetComponent<GraphicRaycaster>().enabled = !state;
        }
    }
}
