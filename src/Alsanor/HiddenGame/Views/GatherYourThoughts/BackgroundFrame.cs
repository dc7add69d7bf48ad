/*
 * Shows a clue in a background frame, or hides the frame and its pin when no clue sprite is given.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.GatherYourThoughts {
	public class BackgroundFrame : MonoBehaviour
	{
		public RectTransform pin;
		public Button button;
		public Image imageClue;
		public string text;
		

		public void Show(Sprite clue, string text)
		{
			gameObject.SetActive(clue != null);
			pin.gameObject.SetActive(clue != null);

			// The button is always turned off here, whatever the clue.
			button.enabled = false;

			imageClue.sprite = clue;
			this.text = text;
		}
	}
}
