/*
 * Mediates a rotating-tiles puzzle. Tile clicks from the view are sent with the stored config
 * through PuzzleRotateTileSignal, and a PuzzleRotateTileCompletedSignal ends the game.
 * Auto-completion lets the view play out the solution and then finishes through the same
 * completion handler.
 */
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Controller;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class RotatingTilesPuzzleMediator : BasePuzzleMediator<RotatingTilesPuzzleView, TilesPuzzleConfig>
    {
        private TilesPuzzleConfig _config;

        [Inject]
        public PuzzleRotateTileSignal PuzzleRotateTileSignal { get; set; }

        [Inject]
        public PuzzleRotateTileCompletedSignal PuzzleRotateTileCompletedSignal { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();

            PuzzleRotateTileCompletedSignal.AddListener(HandleRotateTilePuzzleCompleted);
            View.TileClickedSignal.AddListener(HandleTileClicked);
        }

        public override void OnRemove()
        {
            base.OnRemove();

            PuzzleRotateTileCompletedSignal.RemoveListener(HandleRotateTilePuzzleCompleted);
        }

        protected override void SetupPuzzleView(PuzzleConfig config, Dictionary<string, Sprite> sprites)
        {
            base.SetupPuzzleView(config, sprites);
            // The cast throws if a config of another type arrives. AutoComplete and tile clicks
            // depend on this field being set.
            _config = (TilesPuzzleConfig)config;
        }

        protected override void AutoComplete()
        {
            View.AutoCompletedSignal.AddListener(FinishAutoComplete);
            View.AutoComplete(_config.Solution);
        }

        private void FinishAutoComplete()
        {
            // Passes the config's solution so auto-completion takes the same path as a solved
            // puzzle; the handler does not use the tile list itself.
            HandleRotateTilePuzzleCompleted(_config.Solution);
        }

        private void HandleTileClicked(RotatingTile tile)
        {
            PuzzleRotateTileSignal.Dispatch(tile, _config);
        }

        private void HandleRotateTilePuzzleCompleted(List<RotatingTile> tiles)
        {
            EndGame();
        }
    }
}
