/*
 * Keeps each entry as a single PlayerPrefs string under its name. Only the raw data string is
 * written, so the format version and metadata are dropped and every load comes back with
 * FORMAT_VERSION_NOT_SET. A key that is absent loads as null rather than as an empty string.
 */
using System.Text;
using UnityEngine;
using LitJson;
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Storage
{
	public class SbsPlayerPrefsStorage : SbsIoLockStorage
    {
        public SbsPlayerPrefsStorage() { }

		protected override void SaveContents(string name, string contents, int formatVersion)
        {
            PlayerPrefs.SetString(name, contents);
        }

		protected override void SaveContents(string name, SbsRichData data)
        {
            PlayerPrefs.SetString(name, data.Data);
        }

        protected override SbsRichData LoadContents(string inputName)
        {
            SbsRichData result = null;
            
            if(PlayerPrefs.HasKey(inputName))
            {
            	string json = PlayerPrefs.GetString(inputName);
                result = new SbsRichData(json, SbsDataHelper.FORMAT_VERSION_NOT_SET);
            }

            
            return result;
        }

        protected override void DeleteContents(string inputName)
        {
            PlayerPrefs.DeleteKey(inputName);
        }

        protected override void DeleteAllContents(string pattern)
        {
            throw new System.NotSupportedException("PlayerPrefs cannot list their keys");
        }
    }
}
