using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Alsanor.HiddenGame.Constants;
using Promises;

namespace Alsanor.GoogleDocs
{
	/// <summary>
	/// Reads one worksheet of a spreadsheet, named by its folder and title, from the spreadsheet server as CSV whose
	/// first row holds the column names, and maps each further row to a T. A column fills the public field or settable
	/// property named like the column lower-cased without spaces or punctuation ("Left Mood" fills leftmood); other
	/// columns are ignored. Empty cells leave null; fully empty rows are skipped.
	/// </summary>
	public static class WorksheetReader
	{
		public const string HOST = "spreadsheets.example";
		private const int REQUEST_TIMEOUT_SECONDS = 30;

		/// <summary>
		/// Reads on a worker thread.
		/// </summary>
		public static Promise<T[]> GetTable<T>(string folder, string spreadsheet, string worksheet) where T : new()
		{
			return Promise.WithAction(() => GetTableAwait<T>(folder, spreadsheet, worksheet));
		}

		/// <summary>
		/// Blocks until the worksheet is read; a failed request throws.
		/// </summary>
		public static T[] GetTableAwait<T>(string folder, string spreadsheet, string worksheet) where T : new()
		{
			string url = (SbsConstants.HIDDEN_SERVER != null ? SbsConstants.HIDDEN_SERVER.TrimEnd('/') : "https://" + HOST)
				+ "/worksheet?folder=" + Uri.EscapeDataString(folder)
				+ "&spreadsheet=" + Uri.EscapeDataString(spreadsheet)
				+ "&worksheet=" + Uri.EscapeDataString(worksheet);

			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
			request.Method = "GET";
			request.Timeout = REQUEST_TIMEOUT_SECONDS * 1000;
			string csv;
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				csv = reader.ReadToEnd();
			}
			return MapRows<T>(ParseCsv(csv));
		}

		private static T[] MapRows<T>(List<List<string>> rows) where T : new()
		{
			List<T> result = new List<T>();
			if (rows.Count == 0)
			{
				return result.ToArray();
			}

			Dictionary<string, MemberInfo> members = new Dictionary<string, MemberInfo>();
			foreach (MemberInfo member in typeof(T).GetMembers(BindingFlags.Public | BindingFlags.Instance))
			{
				if (member is FieldInfo || (member is PropertyInfo && ((PropertyInfo) member).CanWrite))
				{
					members[ColumnName(member.Name)] = member;
				}
			}

			List<string> header = rows[0];
			for (int r = 1; r < rows.Count; r++)
			{
				if (rows[r].TrueForAll(string.IsNullOrEmpty))
				{
					continue;
				}

				T item = new T();
				for (int c = 0; c < header.Count && c < rows[r].Count; c++)
				{
					MemberInfo member;
					string value = rows[r][c];
					if (!string.IsNullOrEmpty(value) && members.TryGetValue(ColumnName(header[c]), out member))
					{
						if (member is FieldInfo)
						{
							((FieldInfo) member).SetValue(item, Convert(value, ((FieldInfo) member).FieldType));
						}
						else
						{
							((PropertyInfo) member).SetValue(item, Convert(value, ((PropertyInfo) member).PropertyType), null);
						}
					}
				}
				result.Add(item);
			}
			return result.ToArray();
		}

		private static string ColumnName(string name)
		{
			StringBuilder column = new StringBuilder();
			foreach (char c in name)
			{
				if (char.IsLetterOrDigit(c))
				{
					column.Append(char.ToLowerInvariant(c));
				}
			}
			return column.ToString();
		}

		private static object Convert(string value, Type type)
		{
			if (type == typeof(string))
			{
				return value;
			}
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// RFC 4180: comma separated, quoted cells may hold commas, line breaks and doubled quotes.
		/// </summary>
		private static List<List<string>> ParseCsv(string csv)
		{
			List<List<string>> rows = new List<List<string>>();
			List<string> row = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < csv.Length; i++)
			{
				char c = csv[i];
				if (quoted)
				{
					if (c != '"')
					{
						cell.Append(c);
					}
					else if (i + 1 < csv.Length && csv[i + 1] == '"')
					{
						cell.Append('"');
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else if (c == '"')
				{
					quoted = true;
				}
				else if (c == ',')
				{
					row.Add(cell.ToString());
					cell.Length = 0;
				}
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
					{
						i++;
					}
					row.Add(cell.ToString());
					cell.Length = 0;
					rows.Add(row);
					row = new List<string>();
				}
				else
				{
					cell.Append(c);
				}
			}
			if (cell.Length > 0 || row.Count > 0)
			{
				row.Add(cell.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
