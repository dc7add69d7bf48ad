// Stand-in for the LitJson fork's JsonData (not LitJson's code): one JSON value, object (keys in
// insertion order), array or scalar. A JSON null is a node of type None.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

namespace LitJson
{
	public class JsonData : IJsonWrapper, IEquatable<JsonData>
	{
		private JsonType _type;
		private bool _bool;
		private int _int;
		private long _long;
		private double _double;
		private string _string;
		private List<JsonData> _array;
		private Dictionary<string, JsonData> _object;
		private List<string> _keys;

		public JsonData()
		{
		}

		public JsonData(bool value)
		{
			SetBoolean(value);
		}

		public JsonData(int value)
		{
			SetInt(value);
		}

		public JsonData(long value)
		{
			SetLong(value);
		}

		public JsonData(double value)
		{
			SetDouble(value);
		}

		public JsonData(string value)
		{
			SetString(value);
		}

		public JsonData(object value)
		{
			if (value == null)
			{
				return;
			}
			if (value is bool) SetBoolean((bool)value);
			else if (value is int) SetInt((int)value);
			else if (value is long) SetLong((long)value);
			else if (value is double) SetDouble((double)value);
			else if (value is float) SetDouble((float)value);
			else if (value is string) SetString((string)value);
			else
			{
				throw new ArgumentException("Unable to wrap the given object with JsonData");
			}
		}

		public static implicit operator JsonData(bool value) { return new JsonData(value); }
		public static implicit operator JsonData(int value) { return new JsonData(value); }
		public static implicit operator JsonData(long value) { return new JsonData(value); }
		public static implicit operator JsonData(double value) { return new JsonData(value); }
		public static implicit operator JsonData(string value) { return new JsonData(value); }

		public static explicit operator bool(JsonData data)
		{
			if (data._type != JsonType.Boolean)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
			}
			return data._bool;
		}

		public static explicit operator int(JsonData data)
		{
			if (data._type != JsonType.Int)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold an int");
			}
			return data._int;
		}

		public static explicit operator long(JsonData data)
		{
			if (data._type == JsonType.Int)
			{
				return data._int;
			}
			if (data._type != JsonType.Long)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold a long");
			}
			return data._long;
		}

		public static explicit operator double(JsonData data)
		{
			if (data._type != JsonType.Double)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold a double");
			}
			return data._double;
		}

		public static explicit operator string(JsonData data)
		{
			if (data == null || data._type == JsonType.None)
			{
				return null;
			}
			if (data._type != JsonType.String)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold a string");
			}
			return data._string;
		}

		public bool IsArray { get { return _type == JsonType.Array; } }
		public bool IsBoolean { get { return _type == JsonType.Boolean; } }
		public bool IsDouble { get { return _type == JsonType.Double; } }
		public bool IsInt { get { return _type == JsonType.Int; } }
		public bool IsLong { get { return _type == JsonType.Long; } }
		public bool IsObject { get { return _type == JsonType.Object; } }
		public bool IsString { get { return _type == JsonType.String; } }

		public bool GetBoolean() { return (bool)this; }
		public double GetDouble() { return (double)this; }
		public int GetInt() { return (int)this; }
		public long GetLong() { return (long)this; }
		public string GetString() { return (string)this; }

		public JsonType GetJsonType()
		{
			return _type;
		}

		public void SetJsonType(JsonType type)
		{
			if (_type == type)
			{
				return;
			}
			_array = null;
			_object = null;
			_keys = null;
			_string = null;
			_bool = false;
			_int = 0;
			_long = 0;
			_double = 0;
			_type = type;
			if (type == JsonType.Array)
			{
				_array = new List<JsonData>();
			}
			else if (type == JsonType.Object)
			{
				_object = new Dictionary<string, JsonData>();
				_keys = new List<string>();
			}
			else if (type == JsonType.String)
			{
				_string = string.Empty;
			}
		}

		public void SetBoolean(bool val) { SetJsonType(JsonType.Boolean); _bool = val; }
		public void SetDouble(double val) { SetJsonType(JsonType.Double); _double = val; }
		public void SetInt(int val) { SetJsonType(JsonType.Int); _int = val; }
		public void SetLong(long val) { SetJsonType(JsonType.Long); _long = val; }

		public void SetString(string val)
		{
			if (val == null)
			{
				SetJsonType(JsonType.None);
				return;
			}
			SetJsonType(JsonType.String);
			_string = val;
		}

		// The plain value this node holds: bool, int, long, double, string, or null.
		internal object ScalarValue
		{
			get
			{
				switch (_type)
				{
					case JsonType.Boolean: return _bool;
					case JsonType.Int: return _int;
					case JsonType.Long: return _long;
					case JsonType.Double: return _double;
					case JsonType.String: return _string;
					default: return null;
				}
			}
		}

		private static JsonData ToJsonData(object value)
		{
			JsonData data = value as JsonData;
			return data ?? new JsonData(value);
		}

		private void EnsureObject()
		{
			if (_type == JsonType.None)
			{
				SetJsonType(JsonType.Object);
			}
			if (_type != JsonType.Object)
			{
				throw new InvalidOperationException("Instance of JsonData is not a dictionary");
			}
		}

		private void EnsureArray()
		{
			if (_type == JsonType.None)
			{
				SetJsonType(JsonType.Array);
			}
			if (_type != JsonType.Array)
			{
				throw new InvalidOperationException("Instance of JsonData is not a list");
			}
		}

		public int Count
		{
			get
			{
				if (_type == JsonType.Array) return _array.Count;
				if (_type == JsonType.Object) return _keys.Count;
				throw new InvalidOperationException("Instance of JsonData is not a collection");
			}
		}

		public ICollection<string> Keys
		{
			get
			{
				EnsureObject();
				return new List<string>(_keys);
			}
		}

		public JsonData this[string key]
		{
			get
			{
				EnsureObject();
				return _object[key];
			}
			set
			{
				EnsureObject();
				if (!_object.ContainsKey(key))
				{
					_keys.Add(key);
				}
				_object[key] = value ?? new JsonData();
			}
		}

		public JsonData this[int index]
		{
			get
			{
				if (_type == JsonType.Object)
				{
					return _object[_keys[index]];
				}
				EnsureArray();
				return _array[index];
			}
			set
			{
				if (_type == JsonType.Object)
				{
					_object[_keys[index]] = value ?? new JsonData();
					return;
				}
				EnsureArray();
				_array[index] = value ?? new JsonData();
			}
		}

		public bool ContainsKey(string key)
		{
			return _type == JsonType.Object && _object.ContainsKey(key);
		}

		public int Add(object value)
		{
			EnsureArray();
			_array.Add(ToJsonData(value));
			return _array.Count - 1;
		}

		public bool Remove(string key)
		{
			EnsureObject();
			_keys.Remove(key);
			return _object.Remove(key);
		}

		public void Clear()
		{
			if (_type == JsonType.Array) _array.Clear();
			else if (_type == JsonType.Object) { _object.Clear(); _keys.Clear(); }
		}

		public string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			ToJson(writer);
			return writer.ToString();
		}

		public void ToJson(JsonWriter writer)
		{
			switch (_type)
			{
				case JsonType.Object:
					writer.WriteObjectStart();
					foreach (string key in _keys)
					{
						writer.WritePropertyName(key);
						_object[key].ToJson(writer);
					}
					writer.WriteObjectEnd();
					break;
				case JsonType.Array:
					writer.WriteArrayStart();
					foreach (JsonData item in _array)
					{
						item.ToJson(writer);
					}
					writer.WriteArrayEnd();
					break;
				case JsonType.String: writer.Write(_string); break;
				case JsonType.Int: writer.Write(_int); break;
				case JsonType.Long: writer.Write(_long); break;
				case JsonType.Double: writer.Write(_double); break;
				case JsonType.Boolean: writer.Write(_bool); break;
				default: writer.WriteNull(); break;
			}
		}

		public override string ToString()
		{
			switch (_type)
			{
				case JsonType.Object: return "JsonData object";
				case JsonType.Array: return "JsonData array";
				case JsonType.String: return _string;
				case JsonType.Int: return _int.ToString(CultureInfo.InvariantCulture);
				case JsonType.Long: return _long.ToString(CultureInfo.InvariantCulture);
				case JsonType.Double: return _double.ToString("R", CultureInfo.InvariantCulture);
				case JsonType.Boolean: return _bool ? "True" : "False";
				default: return string.Empty;
			}
		}

		public bool Equals(JsonData other)
		{
			if (other == null || other._type != _type)
			{
				return false;
			}
			switch (_type)
			{
				case JsonType.Object:
				case JsonType.Array:
					return ReferenceEquals(this, other) || ToJson() == other.ToJson();
				default:
					return Equals(ScalarValue, other.ScalarValue);
			}
		}

		// ICollection
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }

		void ICollection.CopyTo(Array array, int index)
		{
			if (_type == JsonType.Object)
			{
				foreach (string key in _keys)
				{
					array.SetValue(new DictionaryEntry(key, _object[key]), index++);
				}
			}
			else
			{
				EnsureArray();
				((ICollection)_array).CopyTo(array, index);
			}
		}

		// IList
		bool IList.IsFixedSize { get { return false; } }
		bool IList.IsReadOnly { get { return false; } }

		object IList.this[int index]
		{
			get { return this[index]; }
			set { this[index] = ToJsonData(value); }
		}

		int IList.Add(object value) { return Add(value); }
		void IList.Clear() { Clear(); }

		bool IList.Contains(object value)
		{
			EnsureArray();
			return _array.Contains(ToJsonData(value));
		}

		int IList.IndexOf(object value)
		{
			EnsureArray();
			return _array.IndexOf(ToJsonData(value));
		}

		void IList.Insert(int index, object value)
		{
			EnsureArray();
			_array.Insert(index, ToJsonData(value));
		}

		void IList.Remove(object value)
		{
			EnsureArray();
			_array.Remove(ToJsonData(value));
		}

		void IList.RemoveAt(int index)
		{
			EnsureArray();
			_array.RemoveAt(index);
		}

		// IDictionary
		bool IDictionary.IsFixedSize { get { return false; } }
		bool IDictionary.IsReadOnly { get { return false; } }

		ICollection IDictionary.Keys
		{
			get
			{
				EnsureObject();
				return new List<string>(_keys);
			}
		}

		ICollection IDictionary.Values
		{
			get
			{
				EnsureObject();
				List<JsonData> values = new List<JsonData>();
				foreach (string key in _keys)
				{
					values.Add(_object[key]);
				}
				return values;
			}
		}

		object IDictionary.this[object key]
		{
			get
			{
				EnsureObject();
				JsonData value;
				return _object.TryGetValue((string)key, out value) ? value : null;
			}
			set { this[(string)key] = ToJsonData(value); }
		}

		void IDictionary.Add(object key, object value)
		{
			EnsureObject();
			if (_object.ContainsKey((string)key))
			{
				throw new ArgumentException("An item with the same key has already been added: " + key);
			}
			this[(string)key] = ToJsonData(value);
		}

		void IDictionary.Clear() { Clear(); }

		bool IDictionary.Contains(object key)
		{
			return key is string && ContainsKey((string)key);
		}

		void IDictionary.Remove(object key)
		{
			Remove((string)key);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return ((IOrderedDictionary)this).GetEnumerator();
		}

		// IOrderedDictionary
		object IOrderedDictionary.this[int index]
		{
			get { return this[index]; }
			set { this[index] = ToJsonData(value); }
		}

		IDictionaryEnumerator IOrderedDictionary.GetEnumerator()
		{
			EnsureObject();
			List<DictionaryEntry> entries = new List<DictionaryEntry>();
			foreach (string key in _keys)
			{
				entries.Add(new DictionaryEntry(key, _object[key]));
			}
			return new EntryEnumerator(entries);
		}

		void IOrderedDictionary.Insert(int index, object key, object value)
		{
			EnsureObject();
			string k = (string)key;
			if (_object.ContainsKey(k))
			{
				_keys.Remove(k);
			}
			_keys.Insert(index, k);
			_object[k] = ToJsonData(value);
		}

		void IOrderedDictionary.RemoveAt(int index)
		{
			EnsureObject();
			Remove(_keys[index]);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			if (_type == JsonType.Object)
			{
				return ((IOrderedDictionary)this).GetEnumerator();
			}
			EnsureArray();
			return _array.GetEnumerator();
		}

		private class EntryEnumerator : IDictionaryEnumerator
		{
			private readonly List<DictionaryEntry> _entries;
			private int _index = -1;

			public EntryEnumerator(List<DictionaryEntry> entries)
			{
				_entries = entries;
			}

			public DictionaryEntry Entry { get { return _entries[_index]; } }
			public object Key { get { return Entry.Key; } }
			public object Value { get { return Entry.Value; } }
			public object Current { get { return Entry; } }

			public bool MoveNext()
			{
				return ++_index < _entries.Count;
			}

			public void Reset()
			{
				_index = -1;
			}
		}
	}
}
