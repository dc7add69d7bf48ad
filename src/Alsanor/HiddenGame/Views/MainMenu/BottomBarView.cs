/*
 * Main menu bottom bar view that hides or shows the whole bar and turns shop button clicks into
 * ShopButtonPressedSignal.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.MainMenu
{
		public class BottomBarView : BaseView
		{

				public Signal ShopButtonPressedSignal = new Signal();

				[SerializeField]
				private Button _shopButton;

				[SerializeField]
				private Button _collectionsButton;

				public void ShowButtons(bool status)
				{
						gameObject.SetActive(status);
				}

				protected override void Start()
				{
						_shopButton.onClick.AddListener(() => { ShopButtonPressedSignal.Dispatch(); });
				}
		}
}
