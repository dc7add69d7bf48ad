using UnityEngine;

namespace Alsanor.UguiExtensions.Localization
{
	/// <summary>
	/// A component whose shown text is set by a localizer instead of a plain Text label.
	/// </summary>
	public abstract class ALocalizableComponent : MonoBehaviour
	{
		public abstract string Text { get; set; }
	}
}
