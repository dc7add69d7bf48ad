/*
 * Describes an art size as a width, a height and a Phone or Tablet category, written as text such
 * as "1024x768.Tablet". CreateFromString reads that text with REGEX_ASSET_DIMENSION, and ToString
 * writes the same shape back, so the two round-trip. CropToSize uses the stored aspect ratio to
 * produce a concrete size.
 */
#region

using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Alsanor.Services.Extensions;

#endregion

namespace Alsanor.HiddenGame.Constants
{
	public class AssetDimension
	{
		/// <summary>
		/// The groups are greedy. Width runs up to the last "x" that still has a dot after it, and
		/// category takes everything after the last dot. For example, "1024x768.phone" gives 1024,
		/// 768 and phone.
		/// </summary>
		public const string REGEX_ASSET_DIMENSION = "^(?<width>.*)x(?<height>.*)\\.(?<category>.*)$";

		public float width;

		public float height;

		public Category category;

		public int androidtextureSizeVersionCode;

		public string[] androidScreenSizes = new string[0];

		public AssetDimension(float width, float height, Category category)
		{
			this.category = category;
			this.width = width;
			this.height = height;
		}

		public AssetDimension(float width, float height, Category category,
			int androidtextureSizeVersionCode, params string[] androidScreenSizes)
		{
			this.category = category;
			this.width = width;
			this.height = height;

			this.androidtextureSizeVersionCode = androidtextureSizeVersionCode;
			this.androidScreenSizes = androidScreenSizes;
		}

		/// <summary>
		/// Plain float division, so a height of 0 gives infinity, or NaN if the width is also 0.
		/// </summary>
		public float ratio
		{
			get { return width / height; }
		}

		/// <summary>
		/// The category text is parsed ignoring case, so "phone" and "Phone" both work. The numbers
		/// go through float.Parse.
		/// </summary>
		public static AssetDimension CreateFromString(string assetDimensionStr)
		{
			Match match = Regex.Match(assetDimensionStr, REGEX_ASSET_DIMENSION);

			match.Success.That("Can not create AssetDimension from string: " + assetDimensionStr);

			var groups = match.Groups;
			return new AssetDimension(
				float.Parse(groups["width"].Value),
				float.Parse(groups["height"].Value),
				GetCategoryFromString(groups["category"].Value));
		}

		/// <summary>
		/// For Phone, the result covers min while keeping the asset's aspect. A ratio of 0.5
		/// against min 300x400 (ratio 0.75) gives 300x600, and a ratio of 2 gives 800x400. For
		/// Tablet, the width is max.x and the height comes from the ratio.
		/// </summary>
		public Vector2 CropToSize(Vector2 max, Vector2 min)
		{
			if (category == Category.Phone)
			{
				if (ratio <= min.x / min.y)
					return new Vector2(min.x, min.x / ratio);
				return new Vector2(min.y * ratio, min.y);
			}
			return new Vector2(max.x, max.x / ratio);
		}

		public override string ToString()
		{
			return string.Format("{0}x{1}.{2}", width, height, category);
		}

		public override bool Equals(object obj)
		{
			if (obj is AssetDimension)
			{
				var other = (AssetDimension) obj;
				return width == other.width && height == other.height && category == other.category;
			}

			return base.Equals(obj);
		}

		/// <summary>
		/// Width and height are truncated to int, so 1024x768 Tablet hashes to 786432 + 1 = 786433.
		/// Equal instances share the fields Equals compares, so their hashes match.
		/// </summary>
		public override int GetHashCode()
		{
			return (int) width * (int) height + (int) category;
		}

		private static Category GetCategoryFromString(string str)
		{
			return (Category) Enum.Parse(typeof(Category), str, true);
		}

		public enum Category
		{
			Phone,
			Tablet
		}
	}
}
