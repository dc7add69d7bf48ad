/*
 * Implements a scratch-off puzzle: a black mask covers the swipe tiles through an alpha-mask
 * material, and dragging the pointer erases it with a brush. Setup builds the brush alpha grid,
 * the mask texture and the per-tile materials, and works out how screen positions map into mask
 * space. While a tap is held and input is enabled, Update feeds the pointer into Swipe, which
 * stamps the brush along the stroke, uploads the texture and dispatches the cleared fraction on
 * ProgressSignal. AutoComplete drives Swipe from a SwipeHelper sweep instead and finally reports
 * 1.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Puzzle;
using strange.extensions.signal.impl;
using System;
using System.Collections;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class SwipePuzzleView : BasePuzzleView<SwipePuzzleConfig>
    {
        private const string PATH_ALPHAMASK = "Art/Materials/AlphaMask";
        private const string ALPHA_TEX = "_AlphaTex";

        /// <summary>
        /// Sentinel meaning no previous paint point in the current stroke; Swipe skips
        /// interpolation while it is set.
        /// </summary>
        private static readonly Vector2 ZERO_POSITION = new Vector2(-10000, -10000);

        public Signal<float> ProgressSignal = new Signal<float>();

        [SerializeField]
        private Transform _swipeContainer;
        [SerializeField]
        private Texture2D _brush;
        [SerializeField]
        private RawImage _swipeTextureDebugView;

        private Texture2D _swipeMaskTexture;
        /// <summary>
        /// One Color per mask cell, row by row from the bottom-left of _swipeBounds; covered cells
        /// start black with alpha 1 and Paint lowers their alpha.
        /// </summary>
        private Color[] _swipeMaskColorData;
        private Rect _swipeBounds;
        private float[] _brushAlphaData;
        private bool _swipeEnabled;
        private bool _swiping;
        /// <summary>
        /// _progress counts covered cells brought below _alphaTolerance and _total counts cells
        /// covered at setup, so _progress / _total is the cleared fraction.
        /// </summary>
        private int _progress;
        private float _total;
        private float _inputToTexturePositionX;
        private float _inputToTexturePositionY;

        private int _brushSize = 24;
        [SerializeField] private int _minPaintPositionDelta = 2;
        [SerializeField] private int _paintDistance = 10;
        [SerializeField] private float _alphaTolerance = 0.01f;
        private Vector2 _lastPaintPosition = ZERO_POSITION;

        public override void SetupPuzzleView(SwipePuzzleConfig config, Dictionary<string, Sprite> sprites, float scaleFactor)
        {
            this.scaleFactor = scaleFactor;
            
            SetBackground(config, sprites);
            // Order matters: paint values are scaled before CreateBrushData sizes the brush grid,
            // and the mask texture exists before CreateSwipeLayer reads its size.
            ScalePaintValues(scaleFactor);
            CreateBrushData();
            CreateSwipeMaskTexture(config.SwipeMask);
            CreateSwipeTextureDebugView(config.SwipeMask, false);
            CreateSwipeLayer(config.SwipeTiles, sprites, config.SwipeMask);
            CalculateInputToTexturePosition(config.SwipeMask.hScale, config.SwipeMask.vScale);

            ScreenTappedSignal.AddListener(StartSwipe);
            ScreenTapEndedSignal.AddListener(StopSwipe);
        }

        private void ScalePaintValues(float scaleFactor)
        {
            // Sizes are divided by the scale factor; e.g. a brush of 24 with scaleFactor 2 becomes
            // 12 cells.
            _brushSize = (int)(_brushSize / scaleFactor);
            _paintDistance = (int)(_paintDistance / scaleFactor);
            _minPaintPositionDelta = Mathf.Min(1, (int)(_minPaintPositionDelta / scaleFactor));
        }

        /// <summary>
        /// Downsamples the brush texture's alpha into a _brushSize square by nearest sampling: with
        /// a 96-pixel-wide brush and _brushSize 24 the factor is 4, so cell (x, y) reads pixel (4x,
        /// 4y), using the texture width as the row stride.
        /// </summary>
        private void CreateBrushData()
        {
            var pixels = _brush.GetPixels();
            float scaleFactor = _brush.width / (float)_brushSize;

            _brushAlphaData = new float[_brushSize * _brushSize];

            for (int i=0; i<_brushAlphaData.Length; i++)
            {
                int x = i % _brushSize;
                int y = i / _brushSize;
                
                int largeBrushArrayPosition = 
                    (int)(x * scaleFactor) +
                    (int)(y * scaleFactor) * 
                    _brush.width;

                _brushAlphaData[i] = pixels[largeBrushArrayPosition].a;
            }
        }

        private void CreateSwipeMaskTexture(SwipePuzzleConfig.AlphaMask alphaMask)
        {
            // Sides are rounded up to powers of two, e.g. a 300 by 200 mask gets a 512 by 256
            // texture; only the mask-sized block at the origin is written, so the alpha array
            // needs width times height entries.
            int texture_width = Mathf.NextPowerOfTwo(alphaMask.width);
            int texture_height = Mathf.NextPowerOfTwo(alphaMask.height);
            _swipeMaskTexture = new Texture2D(texture_width, texture_height);

            bool[] maskAlphaData = alphaMask.alpha;
            _swipeMaskColorData = new Color[maskAlphaData.Length];

            for (int i = 0; i < _swipeMaskColorData.Length; i++)
            {
                _swipeMaskColorData[i] = maskAlphaData[i] ? Color.black : Color.clear;
                if (maskAlphaData[i]) _total++;
            }

            Vector2 referenceResolution = GetComponent<CanvasScaler>().referenceResolution / scaleFactor;
            // The mask's x and y are shifted by half the scaled reference resolution and
            // multiplied by its h and v scales; the size stays the mask's own width and height.
            _swipeBounds = new Rect((alphaMask.x + (referenceResolution.x / 2)) * alphaMask.hScale,
                                    (alphaMask.y + (referenceResolution.y / 2)) * alphaMask.vScale, 
                                    alphaMask.width, alphaMask.height);
            _swipeMaskTexture.SetPixels(0, 0, (int) _swipeBounds.width, (int) _swipeBounds.height, _swipeMaskColorData);
            _swipeMaskTexture.Apply();
        }

        private void CreateSwipeTextureDebugView(SwipePuzzleConfig.AlphaMask alphaMask, bool activateGO)
        {
        }

        private void CreateSwipeLayer(List<LayerLayout> tiles, Dictionary<string, Sprite> sprites, SwipePuzzleConfig.AlphaMask alphaMask)
        {
            Material alphaMaskMaterial = Resources.Load<Material>(PATH_ALPHAMASK);

            // Converts a pixel length into a fraction of the mask texture, the unit the material's
            // texture scale and offset use.
            float amScale_hScale = alphaMask.hScale / _swipeMaskTexture.width;
            float amScale_vScale = alphaMask.vScale / _swipeMaskTexture.height;

            foreach(LayerLayout tile in tiles)
            {
                Image layerImage = CreateGameObjectAndAttachImage(tile, sprites, _swipeContainer);

                // Atlas sprites cannot be used by materials, so we have to do some math here...
                var tileImageTexture = layerImage.sprite.texture;
                var tex_width = tileImageTexture.width;
                var tex_height = tileImageTexture.height;
                var tileTextureRect = layerImage.sprite.textureRect;

                // Each tile gets its own material copy because scale and offset differ per tile,
                // while all copies share one mask texture, so each Apply updates every tile.
                Material material = new Material(alphaMaskMaterial);
                layerImage.material = material;
                material.SetTexture(ALPHA_TEX, _swipeMaskTexture);

                float scale_width  = tex_width  * amScale_hScale;
                float scale_height = tex_height * amScale_vScale;
                material.SetTextureScale(ALPHA_TEX, new Vector2(scale_width, scale_height));

                // Removes the sprite's position inside its texture (textureRect minus
                // textureRectOffset), then adds the tile's offset from the mask corner, both in
                // mask-texture units.
                var offset_x = -(tileTextureRect.x - layerImage.sprite.textureRectOffset.x) * amScale_hScale 
                    + (tile.TopLeft.x - alphaMask.x) * amScale_hScale;
                var offset_y = -(tileTextureRect.y - layerImage.sprite.textureRectOffset.y) * amScale_vScale
                    + (tile.BottomLeft.y - alphaMask.y) * amScale_vScale;


                material.SetTextureOffset(ALPHA_TEX, new Vector2(offset_x, offset_y));
            }
        }

        private void CalculateInputToTexturePosition(float alphaMaskHScale, float alphaMaskVScale)
        {
            Vector2 referenceResolution = GetComponent<CanvasScaler>().referenceResolution / scaleFactor;
            // Screen pixels to mask units: divide by screen size to get reference units, then
            // apply the mask scale; e.g. a 1024 reference width on a 2048-pixel screen with hScale
            // 1 gives 0.5.
            _inputToTexturePositionX = referenceResolution.x / Screen.width * alphaMaskHScale;
            _inputToTexturePositionY = referenceResolution.y / Screen.height * alphaMaskVScale;
        }

        public override void StartPuzzle()
        {
            base.StartPuzzle();
            _swipeEnabled = true;
        }

        public override void ShowFinishedPuzzle(Action callback)
        {
            base.ShowFinishedPuzzle(callback);
            _swipeEnabled = false;
        }

        protected override void Update()
        {
            base.Update();

            if (_swipeEnabled && _swiping)
            {
                var newPaintPos = (Vector2) Input.mousePosition;
                newPaintPos.x *= _inputToTexturePositionX;
                newPaintPos.y *= _inputToTexturePositionY;

                Swipe(newPaintPos);
            }
        }

        public void PausePuzzle(bool pause)
        {
            _swipeEnabled = !pause;
        }
        
        private void ApplyChanges()
        {
            _swipeMaskTexture.SetPixels(0, 0, (int) _swipeBounds.width, (int) _swipeBounds.height, _swipeMaskColorData);
            _swipeMaskTexture.Apply();
            ProgressSignal.Dispatch(_progress / _total);
        }

        private void StartSwipe()
        {
            // A tap that begins while input is disabled starts no stroke, even if input is enabled
            // before release.
            _swiping = _swipeEnabled;
        }

        private void StopSwipe()
        {
            _swiping = false;
            // Resetting the sentinel keeps the next stroke from joining this one's last point.
            _lastPaintPosition = ZERO_POSITION;
        }

        /// <summary>
        /// Stamps the brush every _paintDistance units from the previous point toward the new one,
        /// then at the new point; e.g. a 35-unit move with _paintDistance 10 stamps at 10, 20 and
        /// 30, then 35. If the point has not moved, normalized gives a zero vector, the ratio is
        /// NaN and the loop is skipped.
        /// </summary>
        public void Swipe(Vector2 newPaintPos)
        {
            if (_lastPaintPosition != ZERO_POSITION)
            {
                Vector2 startPosition = _lastPaintPosition;
                Vector2 directionVec = (newPaintPos - startPosition).normalized * _paintDistance;
                int painted = 1;
                while (painted < (newPaintPos - startPosition).magnitude / directionVec.magnitude)
                {
                    Paint(startPosition + painted * directionVec);
                    painted++;
                }
            }

            Paint(newPaintPos);
            ApplyChanges();
        }

        private void Paint(Vector2 position)
        {
            if ((position - _lastPaintPosition).magnitude < _minPaintPositionDelta) return;

            // Run from lower left corner (0,0) to upper right corner (max_x, max_y)
            int toPaintBottomLeftX = (int)(position.x - _brushSize / 2f);
            int toPaintBottomLeftY = (int)(position.y - _brushSize / 2f);

            // The brush square is clipped to _swipeBounds: e.g. with xMin 0, a left edge of -5 and
            // brush 24, painting starts at 0 with width 19, and brush column 5 lines up with mask
            // column 0.
            int paintStartingX = Mathf.Clamp(toPaintBottomLeftX, (int)_swipeBounds.xMin, (int)_swipeBounds.xMax);
            int paintStartingY = Mathf.Clamp(toPaintBottomLeftY, (int)_swipeBounds.yMin, (int)_swipeBounds.yMax);

            int paintWidth = Mathf.Max(0, Mathf.Min(toPaintBottomLeftX - paintStartingX + _brushSize, (int)_swipeBounds.xMax - paintStartingX));
            int paintHeight = Mathf.Max(0, Mathf.Min(toPaintBottomLeftY - paintStartingY + _brushSize, (int)_swipeBounds.yMax - paintStartingY));

            int baseX = (int)_swipeBounds.xMin, baseY = (int)_swipeBounds.yMin, width = (int)_swipeBounds.width;
            int progress = 0;

            // Run from lower left corner (0,0) to upper right corner (max_x, max_y)
            for (int x = paintStartingX; x < paintStartingX + paintWidth; x++)
            {
                for (int y = paintStartingY; y < paintStartingY + paintHeight; y++)
                {
                    // indexAt is relative to the bounds' corner; brushIndex is relative to the
                    // unclipped brush corner.
                    int indexAt = x - baseX + (y - baseY) * width;
                    // Cells already under the tolerance, including those clear from the start, are
                    // skipped, so each cell adds to progress at most once even though alpha can
                    // drop below zero.
                    if (_swipeMaskColorData[indexAt].a >= _alphaTolerance)
                    {
                        int brushIndex = x - toPaintBottomLeftX + (y - toPaintBottomLeftY) * _brushSize;
                        _swipeMaskColorData[indexAt].a -= _brushAlphaData[brushIndex];
                        if (_swipeMaskColorData[indexAt].a < _alphaTolerance) progress++;
                    }
                }
            }

            _progress += progress;
            _lastPaintPosition = position;
        }

        public void AutoComplete()
        {
            _swipeEnabled = false;

            StartCoroutine(AutoCompleteCoroutine());
        }

        private IEnumerator AutoCompleteCoroutine()
        {
            // The helper steps one brush width per grid cell over the mask bounds, and Swipe fills
            // the gaps between its pointer samples, one per frame.
            SwipeHelper swipeHelper = new SwipeHelper(_swipeBounds.xMin, _swipeBounds.yMin, 
                _swipeBounds.width, _swipeBounds.height, _brushSize);
            
            swipeHelper.Start();
            
            while(swipeHelper.IsRunning){
                Swipe(swipeHelper.Pointer);
                yield return null;
            }
            
            // Reports full completion whatever fraction the sweep actually cleared.
            ProgressSignal.Dispatch(1f);
        } 
    }
}
