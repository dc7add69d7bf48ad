/*
 * Fetches localization worksheets, prefixes each row key and merges the rows into a map from
 * language code to a key-to-text dictionary. Each fetch yields a LocalizationLine array.
 * HandleDataFetched treats every public field of LocalizationLine as a language column and copies
 * each row's text under that language. For an episode, the dialogue sheet, one objects worksheet
 * per scene and a general sheet are fetched under episode and scene prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Promises;
using UnityEngine;
using Alsanor.GoogleDocs;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player.Setting;
namespace Alsanor.HiddenGame.Service
{
	public class LocalizationLine
	{
		/// <summary>
		/// The setter lowercases and trims, including when FetchDataAndAddPrefix prepends a prefix,
		/// so stored keys are fully lowercase.
		/// </summary>
		public string key
		{
			get
			{
				return this._key;
			}
			set
			{
				this._key = ((value != null) ? value.ToLower().Trim() : value);
			}
		}
		private string _key;
		public string en;
		public string de;
		public string fr;
		public string it;
		public string es;
		public string pt;
		public string tr;
		public string nl;
		public string pl;
		public string no;
		public string sv;
		public string da;
		public string jpn;
		public string ru;
		public string zhcn;
		public string zhtw;
	}
	public class GoogleLocalizationUpdater
	{
		public static Promise<Dictionary<string, Dictionary<string, string>>> UpdateGeneralLocalization()
		{
			List<Promise<object>> list = new List<Promise<object>>();
			list.Add(GoogleLocalizationUpdater.FetchDataAndAddPrefix("HiddenGame/Story+ArtContent/Localization", "General_Localization", "Sheet1", string.Empty));
			return Promise.Collect(list.ToArray()).Then(new Func<object[], Dictionary<string, Dictionary<string, string>>>(GoogleLocalizationUpdater.HandleDataFetched));
		}
		private static Promise<object> FetchDataAndAddPrefix(string folderName, string spreadsheetName, string worksheetName, string keyPrefix = "")
		{
			Debug.Log(string.Format("FetchDataAndAddPrefix: {0}/{1} sheet {2}, keyPrefix {3}", new object[]
			{
				folderName,
				spreadsheetName,
				worksheetName,
				keyPrefix
			}));
			Promise<LocalizationLine[]> table = WorksheetReader.GetTable<LocalizationLine>(folderName, spreadsheetName, worksheetName);
			return table.Then<object>(delegate(LocalizationLine[] obj)
			{
				// Rows with a null or empty key are dropped before prefixing.
				LocalizationLine[] array = (from line in obj
				where line.key != null && line.key.Length > 0
				select line).ToArray<LocalizationLine>();
				for (int i = 0; i < array.Length; i++)
				{
					array[i].key = keyPrefix + array[i].key;
				}
				Debug.Log(string.Format("FetchDataAndAddPrefix DONE: {0}/{1} sheet {2}, keyPrefix {3}", new object[]
				{
					folderName,
					spreadsheetName,
					worksheetName,
					keyPrefix
				}));
				return array;
			});
		}
		public static Promise<Dictionary<string, Dictionary<string, string>>> UpdateEpisodeLocalization(Episode episode)
		{
			string folderName = "HiddenGame/Story+ArtContent/Localization/" + episode.Id;
			List<Promise<object>> list = new List<Promise<object>>();
			// Example: episode "ep1" gives "ep1.". Scene 3 gives "ep1.Scene3.", which the key
			// setter turns into "ep1.scene3.some_item".
			string keyPrefix = episode.Id + '.';
			list.Add(GoogleLocalizationUpdater.FetchDataAndAddPrefix(folderName, DataConstants.GetEpisodeDialogueLocalizationSpreadSheet(episode.Id), "Dialogues", keyPrefix));
			using (List<Scene>.Enumerator enumerator = episode.FindAllItems<Scene>().GetEnumerator())
			{
				string sceneKeyPrefix;
				while (enumerator.MoveNext())
				{
					Scene scene = enumerator.Current;
					sceneKeyPrefix = string.Concat(new object[]
					{
						keyPrefix,
						"Scene",
						scene.Number,
						'.'
					});
					// Each scene reads the worksheet named "Scene" plus its number from the
					// episode's objects spreadsheet.
					list.Add(GoogleLocalizationUpdater.FetchDataAndAddPrefix(folderName, DataConstants.GetEpisodeObjectsLocalizationSpreadSheet(episode.Id), "Scene" + scene.Number, sceneKeyPrefix));
				}
			}
			list.Add(GoogleLocalizationUpdater.FetchDataAndAddPrefix(folderName, DataConstants.GetEpisodeGeneralLocalizationSpreadSheet(episode.Id), "Sheet1", keyPrefix));
			return Promise.All(list.ToArray()).Then(new Func<object[], Dictionary<string, Dictionary<string, string>>>(GoogleLocalizationUpdater.HandleDataFetched));
		}
		/// <summary>
		/// The tables are merged in array order. When a key repeats, a later table's text replaces
		/// the earlier one and a warning is logged.
		/// </summary>
		private static Dictionary<string, Dictionary<string, string>> HandleDataFetched(object[] tables)
		{
			Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < tables.Length; i++)
			{
				// Each result is cast back to LocalizationLine[], the array FetchDataAndAddPrefix
				// returns as an object.
				LocalizationLine[] rows = (LocalizationLine[])tables[i];
				GoogleLocalizationUpdater.CreateJsonDictionaries(dictionary, rows);
			}
			return dictionary;
		}
		private static void CreateJsonDictionaries(Dictionary<string, Dictionary<string, string>> dictToAddTo, LocalizationLine[] rows)
		{
			if (rows == null || rows.Length == 0)
			{
				return;
			}
			// Each public field is a language column, so each language gets its own dictionary
			// built from the same rows.
			FieldInfo[] fields = typeof(LocalizationLine).GetFields();
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo fieldInfo = fields[i];
				if (fieldInfo.Name != "key")
				{
					GoogleLocalizationUpdater.CreateLanguageSpecificJsonDictionary(dictToAddTo, rows, fieldInfo.Name);
				}
			}
		}
		private static void CreateLanguageSpecificJsonDictionary(Dictionary<string, Dictionary<string, string>> dictToAddTo, LocalizationLine[] rows, string languageId)
		{
			Dictionary<string, string> dictToAdd = GoogleLocalizationUpdater.CreateDictionary(rows, languageId);
			GoogleLocalizationUpdater.AddLanguageToDict(dictToAddTo, dictToAdd, languageId);
		}
		private static void AddLanguageToDict(Dictionary<string, Dictionary<string, string>> dictToAddTo, Dictionary<string, string> dictToAdd, string languageId)
		{
			if (!dictToAddTo.ContainsKey(languageId))
			{
				// The per-language dictionary is created case-insensitive, like the outer one.
				dictToAddTo.Add(languageId, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
			}
			Dictionary<string, string> dictionary = dictToAddTo[languageId];
			foreach (string key in dictToAdd.Keys)
			{
				if (dictionary.ContainsKey(key))
				{
					Debug.LogWarning(string.Format("Key {0} already exist in the dictionary", key));
				}
				dictionary[key] = dictToAdd[key];
			}
		}
		private static Dictionary<string, string> CreateDictionary(LocalizationLine[] rows, string languageId)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			FieldInfo field = typeof(LocalizationLine).GetField(languageId);
			// Rows are grouped by key. A key found on several rows gets the suffixes .0, .1 and so
			// on in row order, so "ep1.hint" on three rows yields "ep1.hint.0" to "ep1.hint.2". A
			// key on a single row keeps its bare name.
			foreach (IGrouping<string, LocalizationLine> rowsOfKey in 
				from row in rows
				group row by row.key)
			{
				int rowCount = rowsOfKey.Count<LocalizationLine>();
				int rowIndex = 0;
				foreach (LocalizationLine row in rowsOfKey)
				{
					string suffix = (rowCount > 1) ? ('.'.ToString() + rowIndex++) : string.Empty;
					object value = field.GetValue(row);
					// A null cell adds no entry for that language, but it still uses up its suffix
					// index.
					if (value != null)
					{
						dictionary[row.key + suffix] = value.ToString();
					}
				}
			}
			return dictionary;
		}
	}
}
