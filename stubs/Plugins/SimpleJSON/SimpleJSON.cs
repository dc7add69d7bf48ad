// Stand-in for the SimpleJSON library (not its code): a JSON tree with string-keyed objects (JSONClass),
// arrays (JSONArray) and values (JSONData). Values keep their kind (JSONBinaryTag), so ToString()
// writes numbers and booleans unquoted and the text can go on to LitJson. A missing key or index
// gives a JSONLazyCreator, which equals null and becomes a real node when something is set on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONBinaryTag Tag
		{
			get { return JSONBinaryTag.Value; }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return null; }
			set { }
		}

		public virtual JSONNode this[string aKey]
		{
			get { return null; }
			set { }
		}

		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual IEnumerable<JSONNode> Children
		{
			get { yield break; }
		}

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public void Add(JSONNode aItem)
		{
			Add(null, aItem);
		}

		public virtual JSONNode Remove(string aKey)
		{
			return null;
		}

		public virtual JSONNode Remove(int aIndex)
		{
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			foreach (JSONNode child in Children)
			{
				yield return child;
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			WriteTo(sb);
			return sb.ToString();
		}

		internal virtual void WriteTo(StringBuilder sb)
		{
			sb.Append("null");
		}

		public virtual int AsInt
		{
			get
			{
				int i;
				// This stub falls back to a double parse and truncates, so "2.7" gives 2, while
				// SimpleJSON's AsInt gives 0 for any text that int.TryParse rejects.
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				{
					return i;
				}
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
			}
			set { SetNumber(value.ToString(CultureInfo.InvariantCulture), JSONBinaryTag.IntValue); }
		}

		public virtual float AsFloat
		{
			get
			{
				float f;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
			}
			set { SetNumber(value.ToString("R", CultureInfo.InvariantCulture), JSONBinaryTag.FloatValue); }
		}

		public virtual double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
			}
			set { SetNumber(value.ToString("R", CultureInfo.InvariantCulture), JSONBinaryTag.DoubleValue); }
		}

		public virtual bool AsBool
		{
			get
			{
				bool b;
				return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value);
			}
			set { SetNumber(value ? "true" : "false", JSONBinaryTag.BoolValue); }
		}

		public virtual JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public virtual JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		internal virtual void SetNumber(string text, JSONBinaryTag tag)
		{
			Value = text;
		}

		public static implicit operator JSONNode(string s)
		{
			return s == null ? null : new JSONData(s);
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && (a is JSONLazyCreator || ReferenceEquals(a, null)))
			{
				return true;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < 32)
						{
							sb.Append("\\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}
	}

	public class JSONArray : JSONNode, IEnumerable
	{
		private readonly List<JSONNode> _list = new List<JSONNode>();

		public override JSONBinaryTag Tag
		{
			get { return JSONBinaryTag.Array; }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= _list.Count)
				{
					return new JSONLazyCreator(this, null);
				}
				return _list[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= _list.Count)
				{
					_list.Add(value);
				}
				else
				{
					_list[aIndex] = value;
				}
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, null); }
			set { _list.Add(value); }
		}

		public override int Count
		{
			get { return _list.Count; }
		}

		public override IEnumerable<JSONNode> Children
		{
			get { return _list.ToArray(); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			_list.Add(aItem);
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= _list.Count)
			{
				return null;
			}
			JSONNode node = _list[aIndex];
			_list.RemoveAt(aIndex);
			return node;
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _list.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				WriteChild(sb, _list[i]);
			}
			sb.Append(']');
		}

		internal static void WriteChild(StringBuilder sb, JSONNode node)
		{
			if (ReferenceEquals(node, null))
			{
				sb.Append("null");
			}
			else
			{
				node.WriteTo(sb);
			}
		}
	}

	public class JSONClass : JSONNode, IEnumerable
	{
		private readonly Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();
		private readonly List<string> _keys = new List<string>();

		public override JSONBinaryTag Tag
		{
			get { return JSONBinaryTag.Class; }
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (aKey != null && _dict.TryGetValue(aKey, out node))
				{
					return node;
				}
				return new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= _keys.Count)
				{
					return null;
				}
				return _dict[_keys[aIndex]];
			}
			set
			{
				if (aIndex >= 0 && aIndex < _keys.Count)
				{
					_dict[_keys[aIndex]] = value;
				}
			}
		}

		public override int Count
		{
			get { return _keys.Count; }
		}

		public IEnumerable<string> Keys
		{
			get { return _keys.ToArray(); }
		}

		public override IEnumerable<JSONNode> Children
		{
			get
			{
				List<JSONNode> children = new List<JSONNode>();
				foreach (string key in _keys)
				{
					children.Add(_dict[key]);
				}
				return children;
			}
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			// Only a null key gets a generated Guid key here, so an empty key "" is stored as it
			// is, while SimpleJSON's JSONClass gives a Guid key to an empty key as well.
			if (aKey == null)
			{
				aKey = Guid.NewGuid().ToString();
			}
			if (!_dict.ContainsKey(aKey))
			{
				_keys.Add(aKey);
			}
			_dict[aKey] = aItem;
		}

		public override JSONNode Remove(string aKey)
		{
			JSONNode node;
			if (aKey == null || !_dict.TryGetValue(aKey, out node))
			{
				return null;
			}
			_dict.Remove(aKey);
			_keys.Remove(aKey);
			return node;
		}

		public override JSONNode Remove(int aIndex)
		{
			return aIndex < 0 || aIndex >= _keys.Count ? null : Remove(_keys[aIndex]);
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < _keys.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				WriteString(sb, _keys[i]);
				sb.Append(':');
				JSONArray.WriteChild(sb, _dict[_keys[i]]);
			}
			sb.Append('}');
		}
	}

	public class JSONData : JSONNode
	{
		private string _value;
		private JSONBinaryTag _tag;
		private bool _isNull;

		public JSONData(string aData)
		{
			_value = aData ?? string.Empty;
			_tag = JSONBinaryTag.Value;
		}

		public JSONData(int aData)
		{
			AsInt = aData;
		}

		public JSONData(float aData)
		{
			AsFloat = aData;
		}

		public JSONData(double aData)
		{
			AsDouble = aData;
		}

		public JSONData(bool aData)
		{
			AsBool = aData;
		}

		internal static JSONData Token(string text, JSONBinaryTag tag, bool isNull)
		{
			JSONData data = new JSONData(text);
			data._tag = tag;
			data._isNull = isNull;
			return data;
		}

		public override JSONBinaryTag Tag
		{
			get { return _tag; }
		}

		public override string Value
		{
			get { return _value; }
			set
			{
				_value = value ?? string.Empty;
				_tag = JSONBinaryTag.Value;
				_isNull = false;
			}
		}

		internal override void SetNumber(string text, JSONBinaryTag tag)
		{
			_value = text;
			_tag = tag;
			_isNull = false;
		}

		/// <summary>
		/// Only nodes tagged Value are quoted here, so numbers and booleans come out bare, while
		/// SimpleJSON's JSONData always writes its text in quotes.
		/// </summary>
		internal override void WriteTo(StringBuilder sb)
		{
			if (_isNull)
			{
				sb.Append("null");
			}
			else if (_tag == JSONBinaryTag.Value)
			{
				WriteString(sb, _value);
			}
			else
			{
				sb.Append(_value);
			}
		}
	}

	// Stands for a key or index that is not there. It equals null; setting a child or a value on it
	// puts a real node in its place in the parent.
	public class JSONLazyCreator : JSONNode
	{
		private JSONNode _parent;
		private readonly string _key;

		public JSONLazyCreator(JSONNode aParent, string aKey)
		{
			_parent = aParent;
			_key = aKey;
		}

		private T Set<T>(T node) where T : JSONNode
		{
			if (!ReferenceEquals(_parent, null))
			{
				_parent.Add(_key, node);
				_parent = null;
			}
			return node;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { Set(new JSONArray()).Add(value); }
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Set(new JSONClass()).Add(aKey, value); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null)
			{
				Set(new JSONArray()).Add(aItem);
			}
			else
			{
				Set(new JSONClass()).Add(aKey, aItem);
			}
		}

		internal override void SetNumber(string text, JSONBinaryTag tag)
		{
			Set(JSONData.Token(text, tag, false));
		}

		/// <summary>
		/// Reading AsInt, AsFloat, AsDouble, AsBool, AsArray or AsObject here only parses the empty
		/// Value or casts, giving 0, false or null and putting nothing in the parent, while
		/// SimpleJSON's lazy creator puts a default node in the parent when any of these is read.
		/// </summary>
		public override string Value
		{
			get { return string.Empty; }
			set { Set(new JSONData(value)); }
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrEmpty(aJSON))
			{
				return null;
			}
			Parser parser = new Parser(aJSON);
			JSONNode node = parser.ParseValue();
			parser.SkipSpace();
			if (!parser.AtEnd)
			{
				throw parser.Error("Unexpected text after the JSON value");
			}
			return node;
		}

		private class Parser
		{
			private readonly string _s;
			private int _pos;

			public Parser(string s)
			{
				_s = s;
			}

			public bool AtEnd
			{
				get { return _pos >= _s.Length; }
			}

			public Exception Error(string message)
			{
				return new Exception(string.Format("JSON Parse: {0} at position {1}", message, _pos));
			}

			public void SkipSpace()
			{
				while (_pos < _s.Length && (char.IsWhiteSpace(_s[_pos]) || _s[_pos] == '\uFEFF'))
				{
					_pos++;
				}
			}

			private char Next()
			{
				SkipSpace();
				if (AtEnd)
				{
					throw Error("Unexpected end of input");
				}
				return _s[_pos];
			}

			public JSONNode ParseValue()
			{
				char c = Next();
				if (c == '{')
				{
					_pos++;
					JSONClass obj = new JSONClass();
					if (Next() == '}')
					{
						_pos++;
						return obj;
					}
					while (true)
					{
						if (Next() != '"')
						{
							throw Error("Expected a key");
						}
						string key = ParseString();
						if (Next() != ':')
						{
							throw Error("Expected ':'");
						}
						_pos++;
						obj.Add(key, ParseValue());
						char sep = Next();
						_pos++;
						if (sep == '}')
						{
							return obj;
						}
						if (sep != ',')
						{
							throw Error("Expected ',' or '}'");
						}
					}
				}
				if (c == '[')
				{
					_pos++;
					JSONArray array = new JSONArray();
					if (Next() == ']')
					{
						_pos++;
						return array;
					}
					while (true)
					{
						array.Add(ParseValue());
						char sep = Next();
						_pos++;
						if (sep == ']')
						{
							return array;
						}
						if (sep != ',')
						{
							throw Error("Expected ',' or ']'");
						}
					}
				}
				if (c == '"')
				{
					return new JSONData(ParseString());
				}
				// Bare text is accepted only as true, false, null or a number, and anything else
				// throws, while SimpleJSON's own parser keeps any unquoted text as plain string
				// data without checking it.
				int start = _pos;
				while (_pos < _s.Length && (char.IsLetterOrDigit(_s[_pos]) || _s[_pos] == '-' || _s[_pos] == '+' || _s[_pos] == '.'))
				{
					_pos++;
				}
				string token = _s.Substring(start, _pos - start);
				if (token == "true" || token == "false")
				{
					return JSONData.Token(token, JSONBinaryTag.BoolValue, false);
				}
				if (token == "null")
				{
					return JSONData.Token(token, JSONBinaryTag.Value, true);
				}
				int i;
				if (int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
				{
					return JSONData.Token(token, JSONBinaryTag.IntValue, false);
				}
				double d;
				if (token.Length > 0 && (token[0] == '-' || char.IsDigit(token[0])) && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					return JSONData.Token(token, JSONBinaryTag.DoubleValue, false);
				}
				throw Error("Invalid value '" + (token.Length > 0 ? token : c.ToString()) + "'");
			}

			private string ParseString()
			{
				_pos++;
				StringBuilder sb = new StringBuilder();
				while (true)
				{
					if (AtEnd)
					{
						throw Error("Unterminated string");
					}
					char c = _s[_pos++];
					if (c == '"')
					{
						return sb.ToString();
					}
					if (c != '\\')
					{
						sb.Append(c);
						continue;
					}
					if (AtEnd)
					{
						throw Error("Unterminated string");
					}
					char e = _s[_pos++];
					switch (e)
					{
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u':
							int code;
							if (_pos + 4 > _s.Length || !int.TryParse(_s.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
							{
								throw Error("Invalid \\u escape");
							}
							sb.Append((char)code);
							_pos += 4;
							break;
						default: sb.Append(e); break;
					}
				}
			}
		}
	}
}
