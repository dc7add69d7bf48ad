/*
 * Mediates the assemble puzzle view on top of BasePuzzleMediator. A single
 * SetupAssemblePuzzleViewSignal dispatch sets up the view with sprites, collider points and a
 * scale factor chosen by whether the current episode is bundled. It then subscribes to every
 * piece's pointer events to play sound effects. The view's PuzzleCompletedSignal ends the game
 * once, and AutoComplete is forwarded to the view.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class AssemblePuzzleMediator : BasePuzzleMediator<AssemblePuzzleView, AssemblePuzzleConfig>
    {
        [Inject]
        public SetupAssemblePuzzleViewSignal SetupAssemblePuzzleViewSignal { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            SetupAssemblePuzzleViewSignal.AddListener(SetupAssemblePuzzleView);
            View.PuzzleCompletedSignal.AddListener(HandleViewPuzzleCompletedSignal);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            SetupAssemblePuzzleViewSignal.RemoveListener(SetupAssemblePuzzleView);

            // Unsubscribes from the same PieceViews values that setup subscribed to.
            foreach (var pieceView in View.PieceViews.Values)
            {
                pieceView.PointerDown -= OnDragBegin;
                pieceView.PointerUp -= OnDragEnded;
            }
        }

        protected override void AutoComplete()
        {
            View.AutoComplete();
        }

        private void HandleViewPuzzleCompletedSignal()
        {
            // Removed before EndGame, so a repeated dispatch cannot end the game a second time.
            View.PuzzleCompletedSignal.RemoveListener(HandleViewPuzzleCompletedSignal);
            EndGame();
        }

        void SetupAssemblePuzzleView(AssemblePuzzleConfig config,
                Dictionary<string, Sprite> sprites,
                Dictionary<string, AssemblePuzzleData.ColliderPoints> colliders)
        {

            SetupAssemblePuzzleViewSignal.RemoveListener(SetupAssemblePuzzleView);
            View.SetupAssemblePuzzleView(config, sprites, colliders, AssetFormats.GetAssetScaleFactor(GameConstants.IsBundledEpisode(Player.CurrentEpisode.Id)));

            foreach (var pieceView in View.PieceViews.Values)
            {
                pieceView.PointerDown += OnDragBegin;
                pieceView.PointerUp += OnDragEnded;
            }

            // Fires the shared SetupPuzzleViewSignal with null for both arguments once the pieces
            // are wired.
            SetupPuzzleViewSignal.Dispatch(null, null);
        }

        private void OnDragBegin(AssemblyPieceView pieceView)
        {
            PlaySFXSignal.Dispatch("swap_sel");
        }

        private void OnDragEnded(AssemblyPieceView pieceView)
        {
            // IsPossibleMatch at release time picks the correct or the incorrect swap sound.
            if (pieceView.IsPossibleMatch)
            {
                PlaySFXSignal.Dispatch("swap_corr");
            }
            else
            {
                PlaySFXSignal.Dispatch("swap_incorr");
            }
        }
    }
}
