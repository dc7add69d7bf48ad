using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	/// <summary>
	/// The episode map: its background image and one button per scene, which MainMenuView places
	/// from the episode's map data.
	/// </summary>
	public class EpisodeMapView : MonoBehaviour
	{
		public SceneButtonView[] buttons;
		public Image background;
	}
}
