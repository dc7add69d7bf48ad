/*
 * Runs the timer-skip tutorial step only when the step is open and the player's first open task is
 * a started timed task whose skip price the player can afford.
 */
using System.Linq;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.HOGame;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckTimerTaskSkipTutorialCommand : BaseCheckTutorialCommand<TryDoTutorialStepSignal>
    {
        [Inject]
        public TimerPriceConfigManager TimerPriceConfigManager { get; set; }

        protected override TutorialStep TutorialStep { get { return TutorialStep.TimerTaskSkip; } }

        protected override bool ShouldShowTutorial
        {
            get
            {
                var task = Player.CurrentEpisode.OpenTasks.FirstOrDefault();
                // Cash equal to the price is enough; for example, 40 cash against a price of 40
                // passes.
                return base.ShouldShowTutorial
                     && task != null && task is ITimedTask && (task as ITimedTask).Progress.Started
                     && Player.Cash >= TimerPriceConfigManager.GetSkipPrice(task as ITimedTask);
            }
        }
    }
}
