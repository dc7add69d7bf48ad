using System;
using UnityEngine;

namespace Alsanor.HiddenGame.Constants
{
	/// <summary>
	/// The texture builds of episode content. Bundled episodes ship in the phone format; downloaded
	/// ones come in the format that suits the device's screen. Art is drawn for the tablet size, so
	/// smaller formats are scaled up by the ratio of the widths.
	/// </summary>
	public static class AssetFormats
	{
		public enum Platform
		{
			Android,
			iOS
		}

		/// <summary>
		/// Sorting layer ids of the HO scene: the background below everything else.
		/// </summary>
		public const int NORMAL_SORTING_LAYER = 0;
		public const int BACKGROUND_SORTING_LAYER = 1;

		/// <summary>
		/// Screens from this diagonal (in inches) on get the tablet format.
		/// </summary>
		private const float TABLET_MIN_DIAGONAL_INCHES = 7f;

		public static readonly AssetFormat PhoneFormat = new AssetFormat(Platform.Android,
			new AssetDimension(1024, 768, AssetDimension.Category.Phone), TextureFormat.ETC_RGB4);

		public static readonly AssetFormat TabletFormat = new AssetFormat(Platform.Android,
			new AssetDimension(2048, 1536, AssetDimension.Category.Tablet), TextureFormat.ETC_RGB4);

		private static AssetFormat _laterFormat;

		public static AssetFormat BundledFormat
		{
			get { return PhoneFormat; }
		}

		/// <summary>
		/// Format of downloaded episodes, chosen once from the screen size.
		/// </summary>
		public static AssetFormat LaterFormat
		{
			get { return _laterFormat ?? (_laterFormat = IsTabletScreen() ? TabletFormat : PhoneFormat); }
		}

		public static AssetFormat GetAssetFormatForEpisode(string episodeId)
		{
			return GameConstants.IsBundledEpisode(episodeId) ? BundledFormat : LaterFormat;
		}

		/// <summary>
		/// Scale that shows assets of the bundled or the downloaded format at the size the art was
		/// drawn for, e.g. 2 for the phone format.
		/// </summary>
		public static float GetAssetScaleFactor(bool isBundled)
		{
			var format = isBundled ? BundledFormat : LaterFormat;
			return TabletFormat.dimension.width / format.dimension.width;
		}

		public static float GetCharacterAssetScaleFactor(bool isBundled)
		{
			return GetAssetScaleFactor(isBundled);
		}

		/// <summary>
		/// HO scenes are zoomed in a little on phones, where objects would be too small to tap.
		/// </summary>
		public static float ZoomIntoHOScene(string episodeId)
		{
			return GetAssetFormatForEpisode(episodeId).dimension.category == AssetDimension.Category.Phone ? 1.2f : 1f;
		}

		public static Platform GetPlatformFromString(string platform)
		{
			return (Platform)Enum.Parse(typeof(Platform), platform, true);
		}

		public static TextureFormat GetTextureFormatFromString(string textureFormat)
		{
			return (TextureFormat)Enum.Parse(typeof(TextureFormat), textureFormat, true);
		}

		private static bool IsTabletScreen()
		{
			if (Screen.dpi <= 0)
			{
				return false;
			}
			float widthInches = Screen.width / Screen.dpi;
			float heightInches = Screen.height / Screen.dpi;
			return Math.Sqrt(widthInches * widthInches + heightInches * heightInches) >= TABLET_MIN_DIAGONAL_INCHES;
		}
	}
}
