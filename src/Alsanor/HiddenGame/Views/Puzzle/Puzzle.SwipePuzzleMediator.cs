/*
 * Connects the swipe puzzle view to the shared puzzle flow: it ends the game once the view reports
 * more than 65% of the mask cleared, and forwards pause and auto-complete requests to the view.
 */
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class SwipePuzzleMediator : BasePuzzleMediator<SwipePuzzleView, SwipePuzzleConfig>
    {
        public override void OnRegister()
        {
            base.OnRegister();
            View.ProgressSignal.AddListener(HandleProgress);
        }

        private void HandleProgress(float progress)
        {
            if (progress > 0.65f) {
                // Unsubscribes first so later progress reports cannot call EndGame again.
                View.ProgressSignal.RemoveListener(HandleProgress);
                EndGame();
            }
        }

        protected override void HandlePuzzlePaused(bool pause, bool showTutorial)
        {
            base.HandlePuzzlePaused(pause, showTutorial);
            View.PausePuzzle(pause);
        }

        protected override void AutoComplete()
        {
            View.AutoComplete();
        }
    }
}
