/*
 * Journal step of the main-menu animations. The journal opens when there are unlocked tasks to
 * show, or when any open task of the current episode has a journal hint or is a timed task the
 * player can afford to skip. Nothing needs clearing afterwards.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.MainMenu
{

	public class CheckToShowJournalCommand : BaseMainMenuAnimationCommand
	{

		public CheckToShowJournalCommand ()
		{
		}

		[Inject]
		public Model.Player.Progress.Player Player { get; set; }

		[Inject]
		public ShowJournalSignal ShowJournalSignal { set; get; }

		[Inject]
		public TimerPriceConfigManager TimerPriceConfigManager { get; set; }

		protected override bool ShouldPlayAnimation ()
		{
			if (!GameState.UnlockedTasksToShow.IsNullOrEmptyEnumerable ()) {
				return true;
			}

			// Reached only with no unlocked tasks to show; Player.CurrentEpisode must then be set.
			foreach (var openTask in Player.CurrentEpisode.OpenTasks) {
				if (openTask.ShowHintInJournal) {
					return true;
				}
				// A timed task counts once the cash covers its skip price: with 100 cash and a
				// price of 80 the journal opens, while a price of 120 does not open it.
				if (openTask is ITimedTask &&
					Player.Cash >= TimerPriceConfigManager.GetSkipPrice ((ITimedTask)openTask)) {
					return true;
				}
			}

			return false;
		}

		protected override void PerformAnimation ()
		{
			ShowJournalSignal.Dispatch (true);
		}

		/// <summary>
		/// Empty on purpose: the journal leaves no state that needs clearing.
		/// </summary>
		protected override void OnAnimationCompleted ()
		{

		}

	}
}
