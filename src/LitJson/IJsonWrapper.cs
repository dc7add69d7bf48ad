/*
 * A single JSON value that can act as a list, a dictionary or an ordered dictionary. Its Is-
 * properties and GetJsonType report the current kind, the typed Get and Set methods read or
 * replace scalar values, and both ToJson overloads produce its JSON text.
 */
using System.Collections;
using System.Collections.Specialized;
namespace LitJson
{
	public interface IJsonWrapper : IList, ICollection, IDictionary, IEnumerable, IOrderedDictionary
	{
		bool IsArray
		{
			get;
		}
		bool IsBoolean
		{
			get;
		}
		bool IsDouble
		{
			get;
		}
		bool IsInt
		{
			get;
		}
		bool IsLong
		{
			get;
		}
		bool IsObject
		{
			get;
		}
		bool IsString
		{
			get;
		}
		bool GetBoolean();
		double GetDouble();
		int GetInt();
		JsonType GetJsonType();
		long GetLong();
		string GetString();
		void SetBoolean(bool val);
		void SetDouble(double val);
		void SetInt(int val);
		void SetJsonType(JsonType type);
		void SetLong(long val);
		void SetString(string val);
		string ToJson();
		void ToJson(JsonWriter writer);
	}
}
