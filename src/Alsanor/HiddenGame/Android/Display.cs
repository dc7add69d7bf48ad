using UnityEngine;

namespace Alsanor.HiddenGame.Android
{
	public class Display
	{
		// Since there are more resolutions and form factors in Android than there are on iOS, we have to base our test on something else. We recommend base our determination based on device diagonal size, in inches.
		// See more at: http://developer.android.com/guide/practices/ui_guidelines/responsive_design.html#rd_appsizing_step1_divide
		// See more at: http://developer.android.com/guide/practices/ui_guidelines/responsive_design.html#rd_techniques
		private const float LARGE_DEVICE_DIAGONAL_THRESHOLD_INCHES = 6.8f;

		public static bool IsLargeDevice()
		{
			int width = Screen.width;
			int height = Screen.height;
			float dpi = Screen.dpi;

			if (dpi == 0) // If Unity couldn't determine DPI, assume we're on large device.
			{
				AlsanorDebug.LogWarning("Screen.dpi returned zero. Assuming large device.");
				return true;
			}

			// For example, 1080x1920 at 480 dpi gives about 2203 px, or 4.59 in, which is not
			// large. 1600x2560 at 320 dpi gives about 3019 px, or 9.43 in, which is large.
			float diagonalInPixels = Mathf.Sqrt(width*width + height*height);
			float diagonalInInches = diagonalInPixels / dpi;

			// The threshold is inclusive, so exactly 6.8 in counts as large.
			return diagonalInInches >= LARGE_DEVICE_DIAGONAL_THRESHOLD_INCHES;
		}
	}
}
