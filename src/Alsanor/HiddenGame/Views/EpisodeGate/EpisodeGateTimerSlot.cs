/*
 * Shows one countdown digit pair and plays its animation only when the shown text actually
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Slash.Unity.DataBind.Core.Presentation;

namespace Alsanor.HiddenGame.Views.EpisodeGate
{
	public class EpisodeGateTimerSlot : MonoBehaviour {
		[SerializeField]
		Text labelValue;
		[SerializeField]
		Animation animationComponent;

		public void SetValue(string value)
		{
			// Skipping unchanged values means each tick animates only the slots whose digits
			// changed.
			if ( labelValue.text != value )
			{
				labelValue.text = value;
				animationComponent.Play();
			}
		}
	}
}
