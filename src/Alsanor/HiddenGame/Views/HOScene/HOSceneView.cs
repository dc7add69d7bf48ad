/*
 * Draws the hidden-object scene and turns player clicks into events. Each frame it checks for a
 * press, ignores presses over UI, and raycasts the game layer. A hit reports the clicked object; a
 * miss plays a marker and reports the miss. Found-item and random-reward animations come from a
 * pool and are placed by converting scene points to canvas points. Clue animations run in stages
 * that pause for the mediator and can be cut short with SkipClueFoundEffect. The view also builds
 * background sprite layers and spawns scaled hint particles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Views.Common;
using System.Linq;
using Alsanor.UguiExtensions.SpriteLibrary;

namespace Alsanor.HiddenGame.Views.HOScene
{
    public class HOSceneView : BaseView
    {
        private const string ITEM_FOUND_ANIMATION_PREFAB = "ItemFoundAnimation";
        private const string RANDOM_REWARD_FOUND_FOUND_ANIMATION_PREFAB = "RandomRewardAnimation";
        private const string ICON_PREFIX = "icon_";

        public PoolManager PoolManager;

        [SerializeField]
        private GameObject _hintPrefab;
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private Camera _uiCamera;
        [SerializeField]
        private Canvas _rootCanvas;
        [SerializeField]
        private MissedClickAnimation _missedClickAnimation;
        [SerializeField]
        private SpriteLibrary _rewardIconLibrary;

        /// <summary>
        /// Canvas reference width, cached lazily by screenWidth; zero means it has not been read
        /// yet.
        /// </summary>
        private float _screenWidth;
        private GraphicRaycaster graphicRaycaster;
        private LayerMask gameLayerMask;
        private int ignoreRayCastLayer;
        private int backgroundLayer;

        /// <summary>
        /// Set by SkipClueFoundEffect and reset at the start of each clue routine; it ends both
        /// skippable waits in ClueFoundRoutine.
        /// </summary>
        private bool _clueFoundAnimationSkipped = false;

        /// <summary>
        /// Read every frame by ProcessFindInput. The mediator sets it on start, pause, end and when
        /// all objects are found.
        /// </summary>
        public bool IsInputEnabled;

        public readonly strange.extensions.signal.impl.Signal<GameObject> ItemFoundInViewSignal = new strange.extensions.signal.impl.Signal<GameObject>();
        public readonly strange.extensions.signal.impl.Signal<HOItemFoundAnimationInfo, System.Action<string>> CluePopupFinishedSignal = new strange.extensions.signal.impl.Signal<HOItemFoundAnimationInfo, Action<string>>();
        public readonly strange.extensions.signal.impl.Signal ClueTweenFinishedSignal = new strange.extensions.signal.impl.Signal();
        public readonly strange.extensions.signal.impl.Signal MissedClickSignal = new strange.extensions.signal.impl.Signal();


        private EventSystem eventSystem
        {
            get
            {
                return EventSystem.current;
            }
        }

        private float screenWidth
        {
            get
            {
                if(_screenWidth == 0)
                {
                    _screenWidth = _rootCanvas.GetComponent<CanvasScaler>().referenceResolution.x;
                }
                return _screenWidth;
            }
        }

        /// <summary>
        /// The mask holds one bit for the Game layer, so raycasts only see game objects. The other
        /// two values are layer indices that are compared directly.
        /// </summary>
        public override void Init()
        {
            gameLayerMask = (1 << LayerMask.NameToLayer("Game"));
            backgroundLayer = LayerMask.NameToLayer("GameBackground");
            ignoreRayCastLayer = LayerMask.NameToLayer("Ignore Raycast");
        }

        protected override void Update()
        {
            ProcessFindInput();
        }

        /// <summary>
        /// Each layer becomes a new child named after its sprite and placed on the background
        /// layer, outside the game-layer raycast mask. The layout depth becomes its sort order
        /// within the given sorting layer.
        /// </summary>
        public void AddEnvironmentLayer(LayerLayout environmentLayer, Sprite backgroundSprite, int sortingLayerId)
        {
            GameObject environmentLayerGameObject = this.CreateEmptyChildGameObject(transform);
            environmentLayerGameObject.name = backgroundSprite.name;
            environmentLayerGameObject.layer = backgroundLayer;

            SpriteRenderer sp = environmentLayerGameObject.AddComponent<SpriteRenderer>();
            sp.sprite = backgroundSprite;
            sp.sortingOrder = environmentLayer.Depth;
            sp.sortingLayerID = sortingLayerId;

            environmentLayerGameObject.transform.localPosition = environmentLayer.Origin;
        }

        /// <summary>
        /// Converts a world point through the scene camera to screen space, then to canvas space. A
        /// non-zero anchor shifts the result by that fraction of the canvas size, with canvas
        /// height derived from the reference width and the screen's aspect. Example: reference
        /// width 1080 on a 1080x1920 screen gives height 1920, so anchor (1,1) subtracts (1080,
        /// 1920).
        /// </summary>
        public Vector2 SceneToCanvasPoint(Vector3 scenePos, Vector2 anchorPoint)
        {
            Vector3 screenPoint = _camera.WorldToScreenPoint(scenePos);
            Vector2 screenPos = _rootCanvas.ScreenToCanvasPoint(screenPoint);
            if (anchorPoint != Vector2.zero)
            {
                float canvasHeight = screenWidth * Screen.height / Screen.width;
                screenPos -= new Vector2(anchorPoint.x * screenWidth, anchorPoint.y * canvasHeight);
            }
            return screenPos;
        }

        private void ProcessFindInput()
        {
            if (!IsInputEnabled)
            {
                return;
            }

            if (Input.GetButtonDown("Fire1"))
            {
                if (HitUiElement)
                {
                    return;
                }

                // A zero direction makes this a point query at the clicked world position, limited
                // to the Game layer.
                RaycastHit2D[] hit = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 1, gameLayerMask);
                if (hit.Length > 0)
                {
                    // Only the first hit is used. A hit on a disabled collider reports neither a
                    // find nor a miss.
                    Collider2D collider2D = hit[0].collider;
                    if (collider2D != null && collider2D.enabled)
                    {
                        // The collider's parent is reported as the found object, matching what the
                        // mediator looks up by name.
                        ItemFoundInViewSignal.Dispatch(collider2D.transform.parent.gameObject);
                    }
                }
                else
                {
                    PlayMissedClickAnimation(_uiCamera.ScreenToWorldPoint(Input.mousePosition));
                    MissedClickSignal.Dispatch();
                }
            }
        }

        /// <summary>
        /// True when the pointer is over any active UI element not on the Ignore Raycast layer,
        /// according to the current EventSystem; such clicks never reach the scene.
        /// </summary>
        private bool HitUiElement
        {
            get
            {
                List<RaycastResult> results = new List<RaycastResult>();
                PointerEventData eventData = new PointerEventData(eventSystem);
                eventData.position = Input.mousePosition;
                eventSystem.RaycastAll(eventData, results);

                return results.Any(r => r.gameObject.layer != ignoreRayCastLayer && r.gameObject.activeInHierarchy);
            }
        }

        internal void PlayRandomRewardAnimation(HOItemFoundAnimationInfo info)
        {
            HORandomRewardFoundAnimation animation = PoolManager.Get<HORandomRewardFoundAnimation>(RANDOM_REWARD_FOUND_FOUND_ANIMATION_PREFAB);
            info.spritePosition = SceneToCanvasPoint(info.spritePosition, Vector2.one);
            // Canvas point is anchored at the top-right (Vector2.one), so x is negative. Points
            // less than half the width from the right edge drop to the left.
            bool dropLeft = info.spritePosition.x > -screenWidth / 2;
            // Example: with a reference width of 1080, x = -300 is greater than -540, so dropLeft
            // is true.
            animation.Setup(info);
            animation.PlayAnimation(info.label, dropLeft);
        }

        /// <summary>
        /// Item animations use the scene point without an anchor offset. The routine is chosen by
        /// whether the info carries a clue.
        /// </summary>
        internal void PlayItemFoundAnimation(HOItemFoundAnimationInfo info, Action<string> callback)
        {
            HOItemFoundAnimation animation = PoolManager.Get<HOItemFoundAnimation>(ITEM_FOUND_ANIMATION_PREFAB);
            info.spritePosition = SceneToCanvasPoint(info.spritePosition, Vector2.zero);
            animation.Setup(info);
            if(info.clue == null)
            {
                StartCoroutine(ItemFoundRoutine(animation, info, callback));
                return;
            }
            StartCoroutine(ClueFoundRoutine(animation, info, callback));
        }

        /// <summary>
        /// Popup and tween play in sequence. The callback gets the object's Id before the animation
        /// object returns to the pool.
        /// </summary>
        private IEnumerator ItemFoundRoutine(HOItemFoundAnimation animation, HOItemFoundAnimationInfo info, Action<string> callback)
        {
            yield return StartCoroutine(animation.AnimationPopupRoutine(info));
            yield return StartCoroutine(animation.AnimationTweenRoutine(info));
            callback(info.ho.Id);
            PoolManager.Release(animation.gameObject);
        }

        /// <summary>
        /// Runs the clue sequence in stages: wait for the popup, hand the info and callback to
        /// listeners, then wait for the legacy animation and then the tween. The callback is not
        /// called here; it leaves only through CluePopupFinishedSignal. Once skipped, both
        /// remaining waits end at once.
        /// </summary>
        private IEnumerator ClueFoundRoutine(HOItemFoundAnimation animation, HOItemFoundAnimationInfo info, Action<string> callback)
        {
            _clueFoundAnimationSkipped = false;
            // Started without a yield so this routine can poll IsPlaying itself.
            StartCoroutine(animation.AnimationPopupRoutine(info));

            while(animation.IsPlaying())
            {
                yield return null;
            }

            CluePopupFinishedSignal.Dispatch(info, callback);

            while(animation.animation.isPlaying && !_clueFoundAnimationSkipped)
            {
                yield return null;
            }

            // Stopped explicitly because a skip can leave it mid-play.
            animation.animation.Stop();

            StartCoroutine(animation.AnimationTweenRoutine(info));

            while(animation.IsPlaying() && !_clueFoundAnimationSkipped)
            {
                yield return null;
            }

            // Dispatched whether the tween finished or was skipped; the pooled object is released
            // afterwards.
            ClueTweenFinishedSignal.Dispatch();
            PoolManager.Release(animation.gameObject);
        }

       	public void SkipClueFoundEffect()
        {
            _clueFoundAnimationSkipped = true;
        }

        private void PlayMissedClickAnimation(Vector2 position)
        {
            _missedClickAnimation.PlayAnimation(position);
        }

        internal void ShowHintAt(Vector2 location)
        {
            GameObject particleHint = Instantiate(_hintPrefab) as GameObject;
            particleHint.transform.parent = transform;
            particleHint.transform.localPosition = location;
            // Start size is multiplied by the pixels-per-world-unit factor from ParticleScale.
            particleHint.particleSystem.startSize *= ParticleScale();
        }

        /// <summary>
        /// Pixels per world unit of the main camera, halved on screens of 260 dpi or more. Example:
        /// height 1920 with orthographic size 960 gives 1, and 0.5 at 320 dpi.
        /// </summary>
        internal float ParticleScale()
        {
            float scaleFactor = Screen.height / (Camera.main.orthographicSize * 2.0f);
            scaleFactor /= Screen.dpi >= 260 ? 2.0f : 1.0f;
            return scaleFactor;
        }
    }
}
