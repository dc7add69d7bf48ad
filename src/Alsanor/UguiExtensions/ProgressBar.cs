using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.UguiExtensions
{
	/// <summary>
	/// Bar shown through the fill amount of an image.
	/// </summary>
	public class ProgressBar : MonoBehaviour
	{
		[SerializeField]
		private Image _fill;

		private float _progress;

		/// <summary>
		/// Clamped to 0..1.
		/// </summary>
		public float Progress
		{
			get { return _progress; }
			set
			{
				_progress = Mathf.Clamp01(value);
				_fill.fillAmount = _progress;
			}
		}
	}
}
