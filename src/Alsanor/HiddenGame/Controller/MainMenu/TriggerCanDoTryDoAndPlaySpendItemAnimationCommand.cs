/*
 * Dispatches CanDoTryDoSignal and then decides whether starting the current task or free-play
 * scene plays a spend-item animation. Clue-in-scene tasks that do not start immediately spend the
 * scene's energy cost. Other tasks with a badge cost spend badges, except when they start
 * immediately within the first episode. With no task but a current scene, free play spends energy.
 * When an animation is shown, the loading menu fades to black and the command stays retained until
 * the animation completes. Otherwise it finishes at once.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Constants;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
    public class TriggerCanDoTryDoAndPlaySpendItemAnimationCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public ShowSpendItemMenuSignal ShowSpendItemMenuSignal {
            get;
            set;
        }

        [Inject]
        public SpendItemAnimationCompletedSignal SpendItemAnimationCompletedSignal {
            get;
            set;
        }

        [Inject]
        public Player Player {
            get;
            set;
        }

        [Inject]
        public CanDoTryDoSignal CanDoTryDoSignal {
            get;
            set;
        }

        [Inject]
        public ShowLoadingMenuSignal ShowLoadingMenuSignal {
            get;
            set;
        }

        public override void Execute ()
        {
            CanDoTryDoSignal.Dispatch ();
            if (Player.CurrentTask != null)
            {
                // A clue-in-scene task that starts immediately falls through to the badge check
                // below.
                if (Player.CurrentTask is Model.Player.Setting.FindClueInSceneTask && !Player.CurrentTask.StartImmediately)
                {
                    // uses stamina
                    ShowSpendItemAnimation(PlayerItem.Energy, Player.CurrentScene.EnergyCost);
                }
                else if (Player.CurrentTask.BadgesCost > 0)
                {
                    // Example: a badge task with StartImmediately set in the first episode plays
                    // no animation; the same task in any other episode does.
                    if (!Player.CurrentTask.StartImmediately ||
                        !GameConstants.IsFirstEpisode(Player.CurrentEpisode.Id))
                    {
                        ShowSpendItemAnimation(PlayerItem.Badge, Player.CurrentTask.BadgesCost);
                    }
                }
            }
            else if(Player.CurrentScene != null) // FreePlay
            {
                ShowSpendItemAnimation(PlayerItem.Energy, Player.CurrentScene.EnergyCost);
            }
        }

        private void ShowSpendItemAnimation(PlayerItem playerItem, int amount)
        {
            Retain ();
            // The listener is added before the menu signal is dispatched, so a completion raised
            // during dispatch is still caught.
            SpendItemAnimationCompletedSignal.AddListener(HandleSpendItemAnimationCompleted);
            ShowSpendItemMenuSignal.Dispatch(playerItem, amount);
            ShowLoadingMenuSignal.Dispatch (LoadingState.FadeToBlack);
        }

        private void HandleSpendItemAnimationCompleted()
        {
            // Removing the listener keeps later animations from releasing this command a second
            // time.
            SpendItemAnimationCompletedSignal.RemoveListener(HandleSpendItemAnimationCompleted);
            Release();
        }
    }
}
