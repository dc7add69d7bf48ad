/*
 * Connects the hidden-object scene view to the game's signals and model. Setup moves the tagged
 * scene root under the view, shows only the objects the model lists, wires their colliders, and
 * builds the background layers and reward slots. The start signal then enables the cameras, the
 * view and input. Clicks in the view come back as found or missed events and are sent on as app
 * signals. Found-item and clue animations are prepared here from the scene objects and handed back
 * to the view. The found object recorded by the latest event is shared between the found handler
 * and the reward animation.
 */
using System;  
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.UguiExtensions.SpriteLibrary;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.HOScene
{
    public class HOSceneMediator : strange.extensions.mediation.impl.Mediator
    {
        [Inject]
        public HOSceneSetupSignal HOSceneSetupSignal
        {
            get;
            set;
        }

        [Inject]
        public HOItemFoundSignal HOItemFoundSignal
        {
            get;
            set;
        }

        [Inject]
        public HOSetupClueFoundEffectSignal HOSetupClueFoundEffectSignal
        {
            get;
            set;
        }

        [Inject]
        public HOShowClueFoundPopupSignal HOShowClueFoundPopupSignal
        {
            get;
            set;
        }

        [Inject]
        public HOSkipClueFoundEffectSignal HOSkipClueFoundEffectSignal
        {
            get;
            set;
        }

        [Inject]
        public HOMissedClickSignal HOMissedClickSignal
        {
            get;
            set;
        }

        [Inject]
        public HOShowHintForObjectSignal HOShowHintForObjectSignal
        {
            get;
            set;
        }

        [Inject]
        public HOGameModel HOGameModel
        {
            get;
            set;
        }

        [Inject]
        public HOSceneView View
        {
            get;
            set;
        }

        [Inject]
        public HOPauseSignal HOPauseSignal
        {
            get;
            set;
        }

        [Inject]
        public HOStartGameSignal HOStartGameSignal
        {
            get;
            set;
        }

        [Inject]
        public HOEndGameSignal HOEndGameSignal
        {
            get;
            set;
        }

        [Inject]
        public PlayItemFoundAnimationSignal PlayItemFoundAnimationSignal
        {
            get;
            set;
        }

        [Inject]
        public HOReplaceHiddenObjectSignal HOReplaceHiddenObjectSignal
        {
            get;
            set;
        }

        [Inject]
        public PlayRandomRewardFoundAnimationSignal PlayRandomRewardFoundAnimationSignal
        {
            get;
            set;
        }

        [Inject]
        public HOClueFoundSignal HOClueFoundSignal 
        {
            get;
            set;
        }

        [Inject]
        public ShowLoadingMenuSignal ShowLoadingMenuSignal
        {
            get;
            set;
        }

        [Inject(strange.extensions.context.api.ContextKeys.CONTEXT_VIEW)]
        public GameObject ContextView
        {
            get;
            set;
        }

        /// <summary>
        /// Cached HUD view, filled on first use by hudView.
        /// </summary>
        private HOHudView _hudView;

        private HOHudView hudView
        {
            get
            {
                // Unity's overloaded bool treats a destroyed component as missing, so the lookup
                // runs again. The search includes inactive children and takes the first match, and
                // the index throws if there is none.
                if (!_hudView)
                {
                    _hudView = contextView.GetComponentsInChildren<HOHudView>(true) [0];
                }
                return _hudView;
            }
        }

        /// <summary>
        /// Hides the view at registration, so it only appears once the start signal arrives and
        /// enables it.
        /// </summary>
        public override void OnRegister()
        {
            View.gameObject.SetActive(false);
            View.Init();
            HOSceneSetupSignal.AddListener(HOSceneSetup);
            HOStartGameSignal.AddListener(HandleStartGameModeSignal);
            HOEndGameSignal.AddListener(HandleEndGameModeSignal);
            HOShowHintForObjectSignal.AddListener(ShowHintForObject);
            HOSkipClueFoundEffectSignal.AddListener(SkipClueFoundEffect);
            View.ItemFoundInViewSignal.AddListener(HOItemGotFound);
            View.MissedClickSignal.AddListener(HandleMissedClickSignal);
            View.CluePopupFinishedSignal.AddListener(HandleCluePopupFinished);
            View.ClueTweenFinishedSignal.AddListener(HandleClueTweenFinished);
            HOPauseSignal.AddListener(HandleHOPauseSignal);
            PlayItemFoundAnimationSignal.AddListener(PlayItemFoundAnimation);
            PlayRandomRewardFoundAnimationSignal.AddListener(PlayRandomRewardAnimation);
        }

        public override void OnRemove()
        {
            HOSceneSetupSignal.RemoveListener(HOSceneSetup);
            HOStartGameSignal.RemoveListener(HandleStartGameModeSignal);
            HOEndGameSignal.RemoveListener(HandleEndGameModeSignal);
            HOShowHintForObjectSignal.RemoveListener(ShowHintForObject);
            HOSkipClueFoundEffectSignal.RemoveListener(SkipClueFoundEffect);
            View.ItemFoundInViewSignal.RemoveListener(HOItemGotFound);
            View.MissedClickSignal.RemoveListener(HandleMissedClickSignal);
            View.CluePopupFinishedSignal.RemoveListener(HandleCluePopupFinished);
            View.ClueTweenFinishedSignal.RemoveListener(HandleClueTweenFinished);
            HOPauseSignal.RemoveListener(HandleHOPauseSignal);
            PlayItemFoundAnimationSignal.RemoveListener(PlayItemFoundAnimation);
            PlayRandomRewardFoundAnimationSignal.RemoveListener(PlayRandomRewardAnimation);
        }

        /// <summary>
        /// Runs once, because it unsubscribes itself and later setup dispatches are ignored by this
        /// mediator. Scene objects, background and reward slots are built in that order.
        /// </summary>
        private void HOSceneSetup()
        {
            HOSceneSetupSignal.RemoveListener(HOSceneSetup);
            SetupHOSceneObjects();
            SetupHOSceneBackground();
            SetupRandomRewardsUI();
        }

        /// <summary>
        /// Pausing (status true) blocks click handling in the view; unpausing restores it.
        /// </summary>
        private void HandleHOPauseSignal(bool status)
        {
            View.IsInputEnabled = !status;
        }

        /// <summary>
        /// Also one-shot. Cameras are switched on before the view is activated, including cameras
        /// on inactive children.
        /// </summary>
        private void HandleStartGameModeSignal()
        {
            ShowLoadingMenuSignal.Dispatch(LoadingState.End);
            HOStartGameSignal.RemoveListener(HandleStartGameModeSignal);
            EnableCameras();
            View.gameObject.SetActive(true);
            View.IsInputEnabled = true;
        }

        private void EnableCameras()
        {
            Camera[] cameras = View.GetComponentsInChildren<Camera>(true);
            foreach (Camera camera in cameras)
            {
                camera.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// One-shot; input stays off afterwards, so the scene no longer reacts to clicks.
        /// </summary>
        private void HandleEndGameModeSignal()
        {
            HOEndGameSignal.RemoveListener(HandleEndGameModeSignal);
            View.IsInputEnabled = false;
        }

        private void HandleMissedClickSignal()
        {
            HOMissedClickSignal.Dispatch();
        }

        /// <summary>
        /// The callback is the one the view received for the found item. It travels on with the
        /// clue effect signal and is not called here.
        /// </summary>
        private void HandleCluePopupFinished(HOItemFoundAnimationInfo info, Action<string> callback)
        {
            HOSetupClueFoundEffectSignal.Dispatch(info, callback);
        }

        private void HandleClueTweenFinished()
        {
            HOShowClueFoundPopupSignal.Dispatch();
        }

        /// <summary>
        /// Scene object of the most recent find. HOItemGotFound sets it, PlayItemFoundAnimation
        /// sets it again, and PlayRandomRewardAnimation reads it.
        /// </summary>
        private GameObject foundObject;

        private void SkipClueFoundEffect()
        {
            View.SkipClueFoundEffect();
        }

        /// <summary>
        /// The first non-null tagged root is reparented under the view with its local transform
        /// kept. Each child is matched to the model by using its name as the object Id. A child
        /// with no match is hidden; a matched one is shown and its collider is stored on the
        /// container.
        /// </summary>
        private void SetupHOSceneObjects()
        {
            GameObject[] hoSceneRoots = GameObject.FindGameObjectsWithTag("HO_SCENE_ROOT");
            GameObject hoSceneRoot = hoSceneRoots.FirstOrDefault(sr => sr != null);
            hoSceneRoot.transform.SetParent(View.gameObject.transform, false);

            foreach (Transform hoSceneObject in hoSceneRoot.transform)
            {
                HOContainer hoContainer = HOGameModel.HiddenObjectsToShow.FirstOrDefault(ho => ho.Id == hoSceneObject.name);
                if (hoSceneObject != null && hoSceneObject.gameObject)
                {
                    bool displayObject = hoContainer != null;
                    hoSceneObject.gameObject.SetActive(displayObject);
                    if(displayObject)
                    {
                        hoContainer.Collider = this.GetCollider(hoSceneObject);
                        // Shown objects that are not in the model's active set get their collider
                        // disabled, so clicks do not register on them.
                        this.DeactivateColliderIfNotActiveObject(hoContainer, hoSceneObject);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first PolygonCollider2D under the transform, inactive ones included; with
        /// none, the array index throws.
        /// </summary>
        private PolygonCollider2D GetCollider(Transform transform)
        {
            PolygonCollider2D[] colliders = transform.GetComponentsInChildren<PolygonCollider2D>(true);
            return colliders[0];
        }

        private void DeactivateColliderIfNotActiveObject(HOContainer hoContainer, Transform transform)
        {
            if (!HOGameModel.ActiveObjects.Any(ho => ho.Id == transform.name))
            {
                hoContainer.Collider.enabled = false;
            }
        }

        /// <summary>
        /// Scales the view so the background's width fills the screen, times the episode's zoom
        /// factor. Example: a 1080-pixel-wide screen, a 2160-wide background and a zoom of 1 give
        /// 0.5, halving the current scale.
        /// </summary>
        private void SetupHOSceneBackground()
        {
            SceneBackground sceneBackground = HOGameModel.Scene.Episode.GetSceneBackground(HOGameModel.Scene.CompleteId);
            float _scale = Screen.width / sceneBackground.GetSize().x * AssetFormats.ZoomIntoHOScene(HOGameModel.Scene.Episode.Id);
            transform.localScale *= _scale;

            Camera[] cameras = GetComponentsInChildren<Camera>(true);
            foreach (Camera camera in cameras)
            {
                // Screen.height / 2 is integer division, so an odd height rounds down (1921 gives
                // 960). An orthographic size of half the screen height maps one world unit to one
                // pixel.
                camera.orthographicSize = Screen.height / 2;
            }

            foreach(LayerSprite layerSprite in sceneBackground.BackgroundLayerSprites)
            {
                View.AddEnvironmentLayer(layerSprite.Layer, layerSprite.Sprite, AssetFormats.BACKGROUND_SORTING_LAYER);
            }

            // Blocker layers are added only while the scene's progress is not expanded. They go on
            // the normal sorting layer rather than the background one.
            if (!HOGameModel.Scene.Progress.Expanded)
            {
                foreach (LayerSprite blockerLayerSprite in sceneBackground.BlockerLayerSprites)
                {
                    View.AddEnvironmentLayer(blockerLayerSprite.Layer, blockerLayerSprite.Sprite, AssetFormats.NORMAL_SORTING_LAYER);
                }                    
            }
        }

        private void SetupRandomRewardsUI()
        {
            // One reward slot for each reward in the model.
            hudView.SetupRandomRewards(HOGameModel.Rewards.Count);
        }

        /// <summary>
        /// Uses the object recorded by the last find. The sprite and its world position come from
        /// its first child renderer whose name starts with item_, and the label target is the HUD's
        /// random reward slot. First throws if no such renderer exists.
        /// </summary>
        private void PlayRandomRewardAnimation(HOItemFoundAnimationInfo info)
        {
            SpriteRenderer sr = foundObject.GetComponentsInChildren<SpriteRenderer>().First(spriteRenderer => spriteRenderer.name.StartsWith("item_"));
            info.spritePosition = sr.transform.position;
            info.sprite = sr.sprite;
            info.label = hudView.randomRewardSlot.gameObject;
            View.PlayRandomRewardAnimation(info);
        }

        private void PlayItemFoundAnimation(HOItemFoundAnimationInfo info)
        {
            // The found object is the collider's parent, the same object the view reports on a
            // click.
            foundObject = info.ho.Collider.transform.parent.gameObject;
            SpriteRenderer sr = foundObject.GetComponentsInChildren<SpriteRenderer>().First(spriteRenderer => spriteRenderer.name.StartsWith("item_"));
            info.spritePosition = sr.transform.position;
            info.sprite = sr.sprite;
            // The label is the HUD item slot whose text equals the info's label text; First throws
            // if no slot matches.
            info.label = hudView._itemSlots.First(t => t.text == info.labelText).gameObject;
            // Sprite and position are copied into the info before the scene object is destroyed,
            // so the animation works from the info alone.
            GameObject.Destroy(foundObject);
            // When the animation ends, HandleItemFoundAnimationComplete dispatches the object's Id
            // for replacement.
            View.PlayItemFoundAnimation(info, HandleItemFoundAnimationComplete);
            // The clue signal goes out right after the animation starts, not when it ends.
            if(info.clue != null)
            {
                HOClueFoundSignal.Dispatch(info.clue);
            }
        }

        private void HandleItemFoundAnimationComplete(string id)
        {
            HOReplaceHiddenObjectSignal.Dispatch(id);
        }

        private void HOItemGotFound(GameObject hoGameObject)
        {
            foundObject = hoGameObject;
            HOItemFoundSignal.Dispatch(hoGameObject.name, false);

            // Once the model reports every object found, input is shut off so no further clicks
            // are processed.
            if(HOGameModel.AllObjectsFound)
            {
                View.IsInputEnabled = false;
            }
        }

        /// <summary>
        /// The hint appears at the origin of the object's item layer, in the view's local space.
        /// </summary>
        private void ShowHintForObject(HOContainer hiddenObject)
        {
            View.ShowHintAt(hiddenObject.ItemLayer.Origin);
        }
    }
}
