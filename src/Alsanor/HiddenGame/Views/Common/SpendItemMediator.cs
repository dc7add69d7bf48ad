/*
 * Connects the spend-item overlay to the signal bus. Payloads of ShowSpendItemMenuSignal go
 * straight to SpendItemView.Show, and the view's AnimationCompletedSignal is re-dispatched as
 * SpendItemAnimationCompletedSignal. OnRemove detaches the same two listeners that OnRegister
 * adds, so no handler outlives the view.
 */
namespace Alsanor.HiddenGame.Views.Common
{
	using Controller;
	using Model.Player.Progress;

	public class SpendItemMediator : strange.extensions.mediation.impl.Mediator
	{
		[Inject]
		public SpendItemView 							SpendCurrencyView { get; set; }
		
		[Inject]
		public ShowSpendItemMenuSignal					ShowSpendItemMenuSignal { get; set; }

		[Inject]
		public SpendItemAnimationCompletedSignal 		SpendItemAnimationCompletedSignal { get; set; }
		
		public override void OnRegister()
		{
			ShowSpendItemMenuSignal.AddListener(ShowMenu);
			SpendCurrencyView.AnimationCompletedSignal.AddListener(AnimationCompleted);
		}
		
		public override void OnRemove()
		{
			ShowSpendItemMenuSignal.RemoveListener(ShowMenu);
			SpendCurrencyView.AnimationCompletedSignal.RemoveListener(AnimationCompleted);
		}
		
		private void ShowMenu(PlayerItem playerItem, int amount)
		{
            SpendCurrencyView.Show(playerItem, amount);
		}

		private void AnimationCompleted()
		{
			SpendItemAnimationCompletedSignal.Dispatch();
		}
	}
}
