/*
 * Read-only storage backed by Unity's Resources folder. LoadContents reads a text asset plus an
 * optional companion metadata asset into an SbsRichData, while every save and delete override
 * throws InvalidOperationException.
 */
using System;
using UnityEngine;
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Storage
{
	// Because its based on the Resource class you cannot delete or write files
	public class SbsBundleAssetsStorage : SbsIoLockStorage
	{
		public SbsBundleAssetsStorage(string resourceFolder)
		{
			this.ResourceFolder = resourceFolder;
		}

		public string ResourceFolder
		{
			get;
			private set;
		}

		/// <summary>
		/// Plain concatenation with no separator, so ResourceFolder must end with one: "data/" plus
		/// "save" gives "data/save".
		/// </summary>
		protected string GetPath(string name)
		{
			return this.ResourceFolder + name;
		}


		protected override SbsRichData LoadContents(string name)
		{
			// file will be extensionless and saved in the Resource folder
			SbsRichData result = null;
			SbsMetaData metadata = null;

			string path = this.GetPath(name);
			// Resources.Load returns null for a missing asset, and LoadContents then returns null
			// as well.
			TextAsset asset = Resources.Load<TextAsset>(path);

			if(asset != null)
			{	

				string text = asset.text;

				// Metadata sits in a sibling asset at the same path plus ".sbsmeta"; if that asset
				// is missing or TryCreateFromString yields null, the data is built with
				// FORMAT_VERSION_NOT_SET instead.
				TextAsset sbsmeta = Resources.Load<TextAsset>(path + ".sbsmeta");
				if(sbsmeta != null)
				{
					metadata = SbsMetaData.TryCreateFromString(sbsmeta.text);
				}

				// failed do default
				if(metadata != null)
				{
					result = new SbsRichData(text, metadata);
				}
				else
				{
					result = new SbsRichData(text, SbsDataHelper.FORMAT_VERSION_NOT_SET);
				}
			}

			return result;
		}



		protected override void SaveContents(string outputName, string contents, int formatVersion)
		{
			throw new InvalidOperationException("Cannot save assets into the Assets/Resources folder");
		}

		protected override void SaveContents(string outputName, SbsRichData data)
		{
			throw new InvalidOperationException("Cannot save assets into the Assets/Resources folder");
		}

		protected override void DeleteContents(string inputName)
		{
			throw new InvalidOperationException("Cannot delete assets from the Assets/Resources folder");
		}

		protected override void DeleteAllContents(string pattern)
		{
			throw new InvalidOperationException("Cannot delete assets from the Assets/Resources folder");
		}

	}
}
