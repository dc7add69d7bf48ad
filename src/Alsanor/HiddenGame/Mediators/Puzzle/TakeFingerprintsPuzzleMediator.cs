/*
 * Runs the fingerprint puzzle's rules from the view's signals. Setup collects each fingerprint id
 * from the config. Enough scraping reveals a fingerprint, and each one taken is crossed off. Once
 * none remain, the game ends after the last fly-to-HUD animation finishes.
 */
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Views.Puzzle;

namespace Alsanor.HiddenGame.Mediators.Puzzle
{
    public class TakeFingerprintsPuzzleMediator : BasePuzzleMediator<TakeFingerprintsPuzzleView, TakeFingerprintsPuzzleConfig>
    {
        /// <summary>
        /// Ids not yet taken. An empty list means every fingerprint has been collected.
        /// </summary>
        private List<string> _fingerprintIds = new List<string>();

        protected override void SetupPuzzleView(PuzzleConfig config, Dictionary<string, UnityEngine.Sprite> sprites)
        {
            var takeFingerprintsPuzzleConfig = (TakeFingerprintsPuzzleConfig) config;

            foreach (var fingerprint in takeFingerprintsPuzzleConfig.Fingerprints)
            {
                _fingerprintIds.Add(fingerprint.Id);
            }

            base.SetupPuzzleView(config, sprites);
        }

        public override void OnRegister()
        {
            base.OnRegister();
            View.FingerprintProgressSignal.AddListener(HandleFingerprintProgress);
            View.FingerprintTakenSignal.AddListener(HandleFingerprintFound);
        }

        protected override void AutoComplete()
        {
            View.AutoComplete();
        }

        private void HandleFingerprintProgress(string id, float progress)
        {
            // Progress is the fraction of the fingerprint's mask pixels scraped clear, so 0.65
            // means about two thirds of it is visible.
            if (progress >= 0.65f)
            {
                View.SetFingerprintUncovered(id);
            }
        }

        private void HandleFingerprintFound(string id)
        {
            if (_fingerprintIds.Contains(id))
            {
                _fingerprintIds.Remove(id);
            }

            // The view dispatches the taken signal before it starts the fly animation, so this
            // subscription still catches the last animation's end.
            if (_fingerprintIds.IsNullOrEmptyCollection())
            {
                View.TakeFingerprintAnimationFinished.AddListener(HandleViewTakeFingerprintAnimationFinished);
            }
        }

        private void HandleViewTakeFingerprintAnimationFinished()
        {
            // Unsubscribing before EndGame keeps any later dispatch from ending the game a second
            // time.
            View.TakeFingerprintAnimationFinished.RemoveListener(HandleViewTakeFingerprintAnimationFinished);
            EndGame();
        }
    }
}
