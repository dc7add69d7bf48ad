/*
 * Names one asset variant by platform, AssetDimension and Unity texture format, as text like
 * "<platform>.1024x768.Tablet.<texture format>". CreateFromString splits that text into three
 * parts and hands the middle part to AssetDimension.CreateFromString. IsAssetFormat checks only
 * the shape of the text.
 */
#region

using System.Text.RegularExpressions;
using UnityEngine;
using Alsanor.Services.Extensions;

#endregion

namespace Alsanor.HiddenGame.Constants
{
	public class AssetFormat
	{
		/// <summary>
		/// Platform is lazy and stops at the first dot. TextureFormat takes what follows the last
		/// dot, and dimension keeps the dot in between, e.g. "1024x768.Tablet".
		/// </summary>
		public const string REGEX_ASSET_FORMAT = "^(?<platform>.*?)\\.(?<dimension>.*)\\.(?<textureFormat>.*)$";

		public AssetFormats.Platform platform;

		public AssetDimension dimension;

		private string _name;

		/// <summary>
		/// The only constructor always overwrites this initial value.
		/// </summary>
		public TextureFormat textureFormat = TextureFormat.PVRTC_RGBA4;

		public AssetFormat(AssetFormats.Platform platform, AssetDimension dimension, TextureFormat textureFormat)
		{
			this.platform = platform;
			this.dimension = dimension;
			this.textureFormat = textureFormat;
		}

		public string Name
		{
			// Built on the first read and cached, so later changes to the public fields are not
			// reflected in it.
			get { return _name ?? (_name = string.Format("{0}.{1}.{2}", platform, dimension, textureFormat)); }
		}

		public static AssetFormat CreateFromString(string assetFormatString)
		{
			var match = Regex.Match(assetFormatString, REGEX_ASSET_FORMAT);
			match.Success.That("Can not create assetFormat from string: " + assetFormatString);

			var groups = match.Groups;
			return new AssetFormat(
				AssetFormats.GetPlatformFromString(groups["platform"].Value),
				AssetDimension.CreateFromString(groups["dimension"].Value),
				AssetFormats.GetTextureFormatFromString(groups["textureFormat"].Value));
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// A true result means only that the shape fits. Platform, numbers, category and texture
		/// names are not parsed here.
		/// </summary>
		public static bool IsAssetFormat(string assetFormatString)
		{
			Match match = Regex.Match(assetFormatString, REGEX_ASSET_FORMAT);

			return match.Success &&
			       Regex.IsMatch(
				       match.Groups["dimension"].Value,
				       AssetDimension.REGEX_ASSET_DIMENSION);
		}
	}
}
