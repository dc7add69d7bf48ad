using System;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Views.AnnouncementPopup
{
	/// <summary>
	/// Content of the announcement popup for the energy bar extension: the bar before and after the
	/// upgrade, and the store price it is worth once that is known.
	/// </summary>
	public class EnergyBarExtensionItemView : MonoBehaviour
	{
		public Text LabelOldValue;
		public Text LabelNewValue;
		public Text LabelRealValue;

		/// <summary>
		/// A missing entry shows the current bar on both sides.
		/// </summary>
		public void Setup(ShopEntry entry, Model.Player.Progress.Player player)
		{
			var extension = entry != null ? entry.amount : 0;

			// The value is shown as a full bar, so 30 becomes "30/30".
			LabelOldValue.text = String.Format("{0}/{0}", player.MaxEnergy);
			LabelNewValue.text = String.Format("{0}/{0}", player.MaxEnergy + extension);
			// Hidden until the price arrives through SetRealValue.
			LabelRealValue.gameObject.SetActive(false);
		}

		public void SetRealValue(string price)
		{
			LabelRealValue.text = String.Format(Localization.GetText("shopitempopup.energyupgrade.worth"), price);
			LabelRealValue.gameObject.SetActive(true);
		}
	}
}
