/*
 * Mediator for the main menu bottom bar that slides the bar out or back on MoveBottomBarSignal and
 * opens the item shop on the Hint category when the view's shop button is pressed. _shownStatus
 * records the last requested state so that repeated requests do not replay the clip.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Views.MainMenu
{
		public class BottomBarMediator : Mediator
		{

				private bool _shownStatus = true;

				[Inject]
				public BottomBarView View { get; set; }

				[Inject]
				public MoveBottomBarSignal MoveBottomBarSignal { get; set; }

				[Inject]
				public ShowItemShopSignal ShowItemShopSignal { get; set; }

				public override void OnRegister()
				{
						MoveBottomBarSignal.AddListener(ToggleButtons);
						View.ShopButtonPressedSignal.AddListener(ShowShop);
				}

				public override void OnRemove()
				{
						MoveBottomBarSignal.RemoveListener(ToggleButtons);
				}

				private void ToggleButtons(bool moveOut)
				{
						// Plays only when the state changes. Example: shown (true) and moveOut
						// true gives false, so it plays; a second moveOut finds _shownStatus false
						// and skips.
						if (_shownStatus != !moveOut)
						{
						// Moving in plays the same clip backwards, from its end at speed -1.
						animation["BottomButtonMoveOut"].speed = moveOut ? 1 : -1;
						animation["BottomButtonMoveOut"].normalizedTime = moveOut ? 0 : 1;
						View.animation.Play("BottomButtonMoveOut");
				}
						_shownStatus = !moveOut;
				}

				private void ShowShop()
				{
						ShowItemShopSignal.Dispatch(ItemShopProductCategory.Hint);
				}
		}
}
