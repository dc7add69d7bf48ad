/*
 * Implements a scratch-off puzzle over fingerprints hidden under swipe tiles. Setup builds a
 * low-resolution mask texture that starts opaque. Every swipe tile's material uses that mask as
 * its alpha texture. Dragging the pointer stamps a resampled brush into the mask's alpha, clearing
 * pixels along the path. After each swipe, ApplyChanges uploads the mask and counts the cleared
 * pixels inside each fingerprint's bounds. It then dispatches that fraction as progress for the
 * mediator. When the mediator calls SetFingerprintUncovered, the matching highlight overlay
 * appears for the hold interaction. Taking the fingerprint destroys its image, flies the overlay
 * to a HUD icon, and signals when that animation ends. AutoComplete sweeps the whole area
 * automatically and then forces every overlay to fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Puzzle;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class TakeFingerprintsPuzzleView : BasePuzzleView<TakeFingerprintsPuzzleConfig>, IPointerDownHandler, IPointerUpHandler
    {
        private const string PATH_ALPHAMASK = "Art/Materials/AlphaMask";
        private const string ALPHA_TEX = "_AlphaTex";

        /// <summary>
        /// Carries a fingerprint id and its uncovered fraction from 0 to 1. It is dispatched on
        /// each ApplyChanges for fingerprints not yet uncovered.
        /// </summary>
        public Signal<string, float> FingerprintProgressSignal = new Signal<string, float>();
        public Signal<string> FingerprintTakenSignal = new Signal<string>();
        public Signal TakeFingerprintAnimationFinished = new Signal();

        [SerializeField]
        private Transform _itemContainer;
        [SerializeField]
        private Transform _fingerprintContainer;
        [SerializeField]
        private Transform _swipeContainer;
        [SerializeField]
        private HighlightedFingerprintView _highlightedFingerprintView;
        [SerializeField]
        private TakeFingerprintsPuzzleHUDView _fingerprintsPuzzleHudView;
        [SerializeField]
        [Range(1, 1000)]
        private int _brushSize = 32;
        [SerializeField]
        private Texture2D _brush;
        [SerializeField]
        private float _swipeMaskTextureScale = 0.1f;
        [SerializeField]
        private int _minPaintPositionDelta = 2;
        [SerializeField]
        private int _paintDistance = 10;

        /// <summary>
        /// Sentinel for "no previous paint position". It lies far outside any mask, so the first
        /// Paint of a stroke always passes the minimum-distance check, and Swipe skips
        /// interpolation.
        /// </summary>
        private static readonly Vector2 ZERO_POSITION = new Vector2(-10000, -10000);
        private static float ALPHA_TOLERANCE = 0.01f;

        /// <summary>
        /// The mask pixels cover only the swipe bounds' width and height, stored from the texture
        /// origin. _swipeMaskColorData is the CPU-side copy that Paint edits and ApplyChanges
        /// uploads.
        /// </summary>
        private Texture2D _swipeMaskTexture;
        private Color[] _swipeMaskColorData;
        private Rect _swipeBounds;
        private List<FingerprintData> _fingerprints = new List<FingerprintData>();
        private float[] _brushAlphaData;
        private Vector2 _lastPaintPosition = ZERO_POSITION;
        /// <summary>
        /// Factor that converts screen pixels to mask texels. For example, a 2048-wide reference
        /// resolution on a 1024-pixel-wide screen with scale 0.1 gives 0.2, so mouse x 500 maps to
        /// texel 100.
        /// </summary>
        private float _inputToTexturePosition;
        private PointerEventData _pointerEventData;
        private bool _swipeEnabled;

        public override void SetupPuzzleView(TakeFingerprintsPuzzleConfig config, Dictionary<string, Sprite> sprites, float scaleFactor)
        {
            this.scaleFactor = scaleFactor;
            SetBackground(config, sprites, null);

            // Brush size and stamp spacing are expressed in mask texels, so they are divided by
            // the canvas scale factor.
            _brushSize = (int) (_brushSize / scaleFactor);
            _paintDistance = (int) (_paintDistance / scaleFactor);
            // Mathf.Min caps this threshold at 1. The default 2 at scale 1 becomes 1, and any
            // scale above 2 truncates it to 0.
            _minPaintPositionDelta = Mathf.Min(1, (int)(_minPaintPositionDelta / scaleFactor));

            var referenceResolution = GetComponent<CanvasScaler>().referenceResolution / scaleFactor;

            var screenArea = GetComponent<RectTransform>().rect;
            var textureWidth = (int) (referenceResolution.x * _swipeMaskTextureScale);
            // The height keeps the canvas aspect ratio. A 2048×1536 reference area at scale 0.1
            // gives a 204×153 mask.
            var textureHeight = (int) (textureWidth * screenArea.height / screenArea.width);
            _inputToTexturePosition = referenceResolution.x / Screen.width * _swipeMaskTextureScale;

            // The LINQ Min and Max calls, and the indexing of the last tile, require SwipeTiles to
            // be non-empty.
            var minX = config.SwipeTiles.Min(tile => tile.TopLeft.x);
            var minY = config.SwipeTiles.Min(tile => tile.BottomLeft.y);
            var minSwipeTilesPosition = new Vector2(minX, minY);

            var maxX = config.SwipeTiles.Max(tile => tile.TopLeft.x);
            var maxY = config.SwipeTiles.Max(tile => tile.TopLeft.y);
            var maxSwipeTilesPosition = new Vector2(maxX, maxY);
            var maxItemWidth = config.SwipeTiles[config.SwipeTiles.Count - 1].Width; // assuming every item has the same width

            // Layout coordinates are treated as centred on the canvas, so half the texture size is
            // added to match pointer positions, which start at the screen's corner. For example, a
            // leftmost tile at x -500 with scale 0.1 and width 204 gives floor(-50 + 102) = 52.
            _swipeBounds = new Rect(Mathf.Floor(minSwipeTilesPosition.x * _swipeMaskTextureScale + textureWidth / 2f),
                                    Mathf.Floor(minSwipeTilesPosition.y * _swipeMaskTextureScale + textureHeight / 2f),
                                    Mathf.Ceil((maxSwipeTilesPosition.x + maxItemWidth - minSwipeTilesPosition.x) * _swipeMaskTextureScale),
                                    Mathf.Ceil((maxSwipeTilesPosition.y - minSwipeTilesPosition.y) * _swipeMaskTextureScale));

            // The brush is resampled by nearest neighbour into a _brushSize square, keeping only
            // alpha. A 128-wide brush at size 32 has resizeFactor 4, so brush cell (x, y) reads
            // source texel (4x, 4y). GetPixels requires the brush texture to be readable.
            var colors = _brush.GetPixels();
            var resizeFactor = (float) _brush.width / _brushSize;
            _brushAlphaData = new float[_brushSize * _brushSize]; // size x size for memory opt
            for (var i = 0; i < _brushAlphaData.Length; ++i)
            {
                var x = i % _brushSize;
                var y = i / _brushSize;
                var pos = (int) (x * resizeFactor) + (int) (y * resizeFactor) * _brush.width;
                _brushAlphaData[i] = colors[pos].a;
            }

            // Textures are created at power-of-two sizes, for example 204×153 becomes 256×256. The
            // bounds are clamped to fit so SetPixels never writes past the texture.
            var nextSwipeCanvasWidth = Mathf.NextPowerOfTwo(textureWidth);
            var nextSwipeCanvasHeight = Mathf.NextPowerOfTwo(textureHeight);

            _swipeBounds.width = Mathf.Min(nextSwipeCanvasWidth, _swipeBounds.width);
            _swipeBounds.height = Mathf.Min(nextSwipeCanvasHeight, _swipeBounds.height);

            _swipeMaskTexture = new Texture2D(nextSwipeCanvasWidth, nextSwipeCanvasHeight);
            _swipeMaskColorData = new Color[(int) _swipeBounds.width * (int) _swipeBounds.height];
            // Opaque black everywhere means every tile starts fully covered. Paint only lowers the
            // alpha.
            for (var i = 0; i < _swipeMaskColorData.Length; ++i)
            {
                _swipeMaskColorData[i] = Color.black;
            }
            _swipeMaskTexture.SetPixels(0, 0, (int) _swipeBounds.width, (int) _swipeBounds.height,
                                        _swipeMaskColorData);
            _swipeMaskTexture.Apply();

            // Setup keep Slides
            var swipeMaskMaterial = Resources.Load<Material>(PATH_ALPHAMASK);
            // One texture unit per mask texel: dividing the mask scale by the canvas size converts
            // layout pixels to UV units of the mask texture.
            var uvx = _swipeMaskTextureScale / nextSwipeCanvasWidth;
            var uvy = _swipeMaskTextureScale / nextSwipeCanvasHeight;
            for (var i = 0; i < config.SwipeTiles.Count; ++i)
            {
                var slideConfig = config.SwipeTiles[i];
                var image = CreateGameObjectAndAttachImage(slideConfig, sprites, _swipeContainer);

                var width = image.sprite.texture.width;
                var height = image.sprite.texture.height;
                var rect = image.sprite.textureRect;

                // Each tile gets its own material instance, because the alpha-texture scale and
                // offset differ per tile, while all instances share the one mask texture.
                var material = new Material(swipeMaskMaterial);
                image.material = material;

                material.SetTexture(ALPHA_TEX, _swipeMaskTexture);

                var texWidth = width * uvx;
                var texHeight = height * uvy;
                material.SetTextureScale(ALPHA_TEX, new Vector2(texWidth, texHeight));

                // The offset first undoes the sprite's position inside its atlas texture. It then
                // adds the tile's distance from the top-left swipe tile, so each tile samples the
                // part of the mask that lies under it.
                var ux = (-(rect.x - image.sprite.textureRectOffset.x)) * uvx + (slideConfig.TopLeft.x - minSwipeTilesPosition.x) * uvx;
                var uy = (-(rect.y - image.sprite.textureRectOffset.y)) * uvy + (slideConfig.BottomLeft.y - minSwipeTilesPosition.y) * uvy;
                material.SetTextureOffset(ALPHA_TEX, new Vector2(ux, uy));
            }

            // Setup Item Slides
            for (var i = 0; i < config.ItemTiles.Count; ++i)
            {
                var slideConfig = config.ItemTiles[i];
                CreateGameObjectAndAttachImage(slideConfig, sprites, _itemContainer);
            }

            for (var i = 0; i < config.Fingerprints.Count; ++i)
            {
                var fingerprintLayout = config.Fingerprints[i];

                // Fingerprint bounds are relative to the top-left swipe tile, without the
                // half-texture shift. They are therefore already local indexes into
                // _swipeMaskColorData, which is how ApplyChanges reads them.
                var fingerprintBounds = new Rect(Mathf.Floor(fingerprintLayout.TopLeft.x * _swipeMaskTextureScale - minSwipeTilesPosition.x * _swipeMaskTextureScale),
                                                 Mathf.Floor(fingerprintLayout.BottomLeft.y * _swipeMaskTextureScale - minSwipeTilesPosition.y * _swipeMaskTextureScale),
                                                 Mathf.Ceil(fingerprintLayout.Width * _swipeMaskTextureScale),
                                                 Mathf.Ceil(fingerprintLayout.Height * _swipeMaskTextureScale));

                var data = new FingerprintData
                {
                    Id = fingerprintLayout.Id,
                    Bounds = fingerprintBounds,
                    TotalPixels = (int) (fingerprintBounds.width * fingerprintBounds.height)
                };

                _fingerprints.Add(data);
                var image = CreateGameObjectAndAttachImage(fingerprintLayout, sprites, _fingerprintContainer);
                data.Image = image;

                // The serialized overlay serves the first fingerprint. Later ones get clones under
                // the same parent, so each fingerprint has its own overlay and events.
                if (_fingerprints.Count > 1)
                {
                    var currentFingerprintView = (GameObject) Instantiate(_highlightedFingerprintView.gameObject);
                    currentFingerprintView.transform.SetParent(_highlightedFingerprintView.transform.parent);
                    data.HighlightView = currentFingerprintView.GetComponent<HighlightedFingerprintView>();
                }
                else
                {
                    data.HighlightView = _highlightedFingerprintView;
                }

                data.HighlightView.SetFingerprintImage(data.Image);
            }

            // One HUD icon per fingerprint, so each taken fingerprint can claim its own slot.
            _fingerprintsPuzzleHudView.SetupFingerprintIcons(_fingerprints.Count);
        }

        public override void StartPuzzle()
        {
            _swipeEnabled = true;
            _fingerprintsPuzzleHudView.ToggleHUD(true);
        }

        public override void ShowFinishedPuzzle(Action callback)
        {
            _swipeEnabled = false;
            _fingerprintsPuzzleHudView.ToggleHUD(false);
            base.ShowFinishedPuzzle(callback);
        }

        protected override void Update()
        {
            if (_swipeEnabled && _pointerEventData != null)
            {
                // Reads the mouse position every frame while a press is held, rather than only on
                // drag events. Holding still therefore still runs Swipe and re-uploads the mask.
                var currentInteractPosition = (Vector2) (Input.mousePosition * _inputToTexturePosition);

                Swipe(currentInteractPosition);
            }
        }

        private void Swipe(Vector2 newPaintPos)
        {
            // Between the previous and current positions, stamps are laid every _paintDistance
            // texels, so a fast drag still leaves a continuous stroke. For example, from (0,0) to
            // (35,0) with spacing 10, stamps land at 10, 20 and 30, then at 35. A zero-length move
            // makes the loop bound NaN, so no extra stamps are laid.
            if (_lastPaintPosition != ZERO_POSITION)
            {
                var diff = newPaintPos - _lastPaintPosition;
                var direction = diff.normalized * _paintDistance;
                var startPosition = _lastPaintPosition;

                for (var i = 1; i < diff.magnitude / direction.magnitude; ++i)
                {
                    Paint(startPosition + i * direction);
                }
            }

            Paint(newPaintPos);

            ApplyChanges();
        }

        public void SetFingerprintUncovered(string Id)
        {
            // Ids not in the layout are ignored.
            var data = _fingerprints.FirstOrDefault(d => d.Id == Id);
            if (data != null)
            {
                // Marking the fingerprint uncovered removes it from ApplyChanges' progress
                // reports, so the mediator reveals it once.
                data.Uncovered = true;
                // Shared by both handlers, so the finished handler plays the same HUD icon the
                // overlay flew to.
                GameObject icon = null;
                data.HighlightView.FingerprintTaken += () =>
                {
                    FingerprintTakenSignal.Dispatch(data.Id);
                    Destroy(data.Image.gameObject);
                    icon = _fingerprintsPuzzleHudView.GetFingerprintIcon();

                    // The fly animation, and with it the finished event and signal, only run when
                    // a HUD icon was still available.
                    if (icon != null)
                    {
                        data.HighlightView.AnimateFingerprintTaken(icon.GetComponent<RectTransform>().position);
                    }
                };

                data.HighlightView.FingerprintTakenAnimationFinished += () =>
                {
                    if (icon != null)
                    {
                        icon.animation.Play();
                    }
                    TakeFingerprintAnimationFinished.Dispatch();
                };

                data.HighlightView.Show();
            }
        }

        private void ApplyChanges()
        {
            // The upload happens before the count, so the texture shown and the reported progress
            // come from the same data.
            _swipeMaskTexture.SetPixels(0, 0, (int)_swipeBounds.width, (int)_swipeBounds.height,
                                        _swipeMaskColorData);
            _swipeMaskTexture.Apply();

            var width = (int) _swipeBounds.width;

            // Every covered fingerprint is recounted in full on each call. Texels whose alpha is
            // below ALPHA_TOLERANCE count as cleared.
            foreach (var fingerprintData in _fingerprints.Where(d => !d.Uncovered))
            {
                var bounds = fingerprintData.Bounds;
                var uncoveredPixels = 0;
                for (var x = (int) bounds.x; x < bounds.x + bounds.width; ++x)
                {
                    for (var y = (int) bounds.y; y < bounds.y + bounds.height; ++y)
                    {
                        var index = x + y * width;
                        if (_swipeMaskColorData[index].a < ALPHA_TOLERANCE)
                        {
                            uncoveredPixels++;
                        }
                    }
                }

                fingerprintData.UncoveredPixels = uncoveredPixels;

                FingerprintProgressSignal.Dispatch(fingerprintData.Id, fingerprintData.Progress);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_swipeEnabled)
            {
                _pointerEventData = eventData;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _pointerEventData = null;
            // Resetting the last position stops the next press from being joined to this stroke by
            // interpolation.
            _lastPaintPosition = ZERO_POSITION;
        }

        public void Paint(Vector2 position)
        {
            // Stamps closer than _minPaintPositionDelta to the previous one are skipped. Because
            // _lastPaintPosition updates only after a stamp, this also skips repeated frames at
            // the same point.
            if ((position - _lastPaintPosition).magnitude < _minPaintPositionDelta)
            {
                return;
            }

            var currentBrushX = (int) (position.x - _brushSize / 2.0f);
            var currentBrushY = (int) (position.y - _brushSize / 2.0f);

            // The brush square is clipped to the swipe bounds. With bounds 50..150, brush 32 and a
            // brush left edge of 40, the x range is 50..71, and the brush columns used are 10..31.
            var playAreaX = Mathf.Clamp(currentBrushX, (int) _swipeBounds.xMin, (int) _swipeBounds.xMax);
            var playAreaY = Mathf.Clamp(currentBrushY, (int) _swipeBounds.yMin, (int) _swipeBounds.yMax);

            var pixelWidth = Mathf.Max(0, Mathf.Min(currentBrushX - playAreaX + _brushSize, (int) _swipeBounds.xMax - playAreaX));
            var pixelHeight = Mathf.Max(0, Mathf.Min(currentBrushY - playAreaY + _brushSize, (int) _swipeBounds.yMax - playAreaY));

            var swipeBoundsMinX = (int) _swipeBounds.xMin;
            var swipeBoundsWidth = (int) _swipeBounds.width;
            var swipeBoundsMinY = (int) _swipeBounds.yMin;
            for (var x = playAreaX; x < playAreaX + pixelWidth; ++x)
            {
                for (var y = playAreaY; y < playAreaY + pixelHeight; ++y)
                {
                    // Mask indexes are local to the swipe bounds, while the brush offset is
                    // measured from the unclipped brush corner.
                    var index = (x - swipeBoundsMinX) + (y - swipeBoundsMinY) * swipeBoundsWidth;

                    // Texels that are already clear are left alone. Alpha can drop below zero on
                    // the last subtraction, which still counts as cleared.
                    if (_swipeMaskColorData[index].a >= ALPHA_TOLERANCE)
                    {
                        var offset = (x - currentBrushX) + (y - currentBrushY) * _brushSize;
                        _swipeMaskColorData[index].a -= _brushAlphaData[offset];
                    }
                }
            }

            _lastPaintPosition = position;
        }

        public void AutoComplete()
        {
            // Player swiping is turned off first, so only the helper's pointer positions paint
            // during the sweep.
            _swipeEnabled = false;
            StartCoroutine(AutoCompleteCoroutine());
        }

        private IEnumerator AutoCompleteCoroutine()
        {
            foreach (var fingerprintData in _fingerprints)
            {
                // Blocking input keeps taps from starting fills while the sweep runs. ForceFilling
                // later fills the overlays anyway.
                fingerprintData.HighlightView.BlockInput = true;
            }

            var swipeHelper = new SwipeHelper(_swipeBounds.xMin, _swipeBounds.yMin, _swipeBounds.width, _swipeBounds.height, _brushSize);
            swipeHelper.Start();
            while (swipeHelper.IsRunning)
            {
                // Each frame paints one helper position, interpolated from the previous one, so
                // the sweep is visible step by step.
                Swipe(swipeHelper.Pointer);
                yield return null;
            }

            foreach (var fingerprintData in _fingerprints)
            {
                // Dispatching full progress for fingerprints the sweep did not uncover lets the
                // mediator reveal them through its usual threshold path before filling is forced.
                if (!fingerprintData.Uncovered)
                {
                    FingerprintProgressSignal.Dispatch(fingerprintData.Id, 1.0f);
                }
                fingerprintData.HighlightView.ForceFilling = true;
            }
        }

        class FingerprintData
        {
            public string Id;
            public bool Uncovered;
            public Rect Bounds;
            public int TotalPixels;
            public int UncoveredPixels;
            public Image Image;
            public HighlightedFingerprintView HighlightView;

            public float Progress
            {
                // Both counts are ints cast to float. A zero TotalPixels gives NaN or infinity
                // rather than an exception.
                get { return (float) UncoveredPixels / (float) TotalPixels; }
            }
        }
    }
}
