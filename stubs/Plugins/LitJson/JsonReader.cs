// Stand-in for the LitJson fork's JsonReader and JsonException (not LitJson's code): a pull reader
// over one JSON value. Like LitJson it also takes // and /* */ comments and single-quoted strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace LitJson
{
	public class JsonException : Exception
	{
		public JsonException()
		{
		}

		public JsonException(string message) : base(message)
		{
		}

		public JsonException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	public class JsonReader
	{
		private readonly string _text;
		private int _pos;
		private readonly List<KeyValuePair<JsonToken, object>> _tokens = new List<KeyValuePair<JsonToken, object>>();
		private int _next;
		private bool _parsed;

		public JsonReader(string json)
		{
			if (json == null)
			{
				throw new ArgumentNullException("json");
			}
			_text = json;
		}

		/// <summary>
		/// The whole TextReader is read into a string here, before any token is asked for, unlike
		/// LitJson's reader, which pulls characters from it as it lexes.
		/// </summary>
		public JsonReader(TextReader reader) : this(reader.ReadToEnd())
		{
		}

		public JsonToken Token { get; private set; }

		public object Value { get; private set; }

		public bool EndOfJson
		{
			get { return _parsed && _next >= _tokens.Count; }
		}

		/// <summary>
		/// The whole text is parsed on the first call, so a syntax error anywhere throws before any
		/// token is returned, unlike LitJson, which hands out the tokens that come before the bad
		/// spot first.
		/// </summary>
		public bool Read()
		{
			if (!_parsed)
			{
				Parse();
			}
			if (_next >= _tokens.Count)
			{
				Token = JsonToken.None;
				Value = null;
				return false;
			}
			Token = _tokens[_next].Key;
			Value = _tokens[_next].Value;
			_next++;
			return true;
		}

		public void Close()
		{
			_next = _tokens.Count;
		}

		private void Parse()
		{
			_parsed = true;
			SkipSpace();
			if (_pos >= _text.Length)
			{
				return;
			}
			ParseValue();
			SkipSpace();
			// Any text after the first value throws here, while LitJson's reader can go on to read
			// a following JSON value from the same input.
			if (_pos < _text.Length)
			{
				throw Error("Unexpected text after the JSON value");
			}
		}

		private JsonException Error(string message)
		{
			return new JsonException(string.Format("{0} at position {1}", message, _pos));
		}

		private void Add(JsonToken token, object value)
		{
			_tokens.Add(new KeyValuePair<JsonToken, object>(token, value));
		}

		private void SkipSpace()
		{
			while (_pos < _text.Length)
			{
				char c = _text[_pos];
				if (char.IsWhiteSpace(c) || c == '\uFEFF')
				{
					_pos++;
				}
				else if (c == '/' && _pos + 1 < _text.Length && _text[_pos + 1] == '/')
				{
					while (_pos < _text.Length && _text[_pos] != '\n')
					{
						_pos++;
					}
				}
				else if (c == '/' && _pos + 1 < _text.Length && _text[_pos + 1] == '*')
				{
					int end = _text.IndexOf("*/", _pos + 2, StringComparison.Ordinal);
					if (end < 0)
					{
						throw Error("Unterminated comment");
					}
					_pos = end + 2;
				}
				else
				{
					return;
				}
			}
		}

		private char Peek()
		{
			SkipSpace();
			if (_pos >= _text.Length)
			{
				throw Error("Unexpected end of input");
			}
			return _text[_pos];
		}

		private void ParseValue()
		{
			char c = Peek();
			if (c == '{')
			{
				_pos++;
				Add(JsonToken.ObjectStart, null);
				if (Peek() == '}')
				{
					_pos++;
				}
				else
				{
					while (true)
					{
						char q = Peek();
						if (q != '"' && q != '\'')
						{
							throw Error("Expected a property name");
						}
						Add(JsonToken.PropertyName, ParseString());
						if (Peek() != ':')
						{
							throw Error("Expected ':'");
						}
						_pos++;
						ParseValue();
						char sep = Peek();
						_pos++;
						if (sep == '}')
						{
							break;
						}
						if (sep != ',')
						{
							throw Error("Expected ',' or '}'");
						}
					}
				}
				Add(JsonToken.ObjectEnd, null);
			}
			else if (c == '[')
			{
				_pos++;
				Add(JsonToken.ArrayStart, null);
				if (Peek() == ']')
				{
					_pos++;
				}
				else
				{
					while (true)
					{
						ParseValue();
						char sep = Peek();
						_pos++;
						if (sep == ']')
						{
							break;
						}
						if (sep != ',')
						{
							throw Error("Expected ',' or ']'");
						}
					}
				}
				Add(JsonToken.ArrayEnd, null);
			}
			else if (c == '"' || c == '\'')
			{
				Add(JsonToken.String, ParseString());
			}
			else if (c == '-' || (c >= '0' && c <= '9'))
			{
				ParseNumber();
			}
			else if (Word("true"))
			{
				Add(JsonToken.Boolean, true);
			}
			else if (Word("false"))
			{
				Add(JsonToken.Boolean, false);
			}
			else if (Word("null"))
			{
				Add(JsonToken.Null, null);
			}
			else
			{
				throw Error("Invalid character '" + c + "'");
			}
		}

		private bool Word(string word)
		{
			if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) == 0)
			{
				int end = _pos + word.Length;
				if (end >= _text.Length || !char.IsLetterOrDigit(_text[end]))
				{
					_pos = end;
					return true;
				}
			}
			return false;
		}

		private void ParseNumber()
		{
			int start = _pos;
			bool isReal = false;
			if (_text[_pos] == '-')
			{
				_pos++;
			}
			while (_pos < _text.Length)
			{
				char c = _text[_pos];
				if (c >= '0' && c <= '9')
				{
					_pos++;
				}
				else if (c == '.' || c == 'e' || c == 'E' || ((c == '+' || c == '-') && isReal))
				{
					isReal = true;
					_pos++;
				}
				else
				{
					break;
				}
			}
			string s = _text.Substring(start, _pos - start);
			if (!isReal)
			{
				int i;
				if (int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
				{
					Add(JsonToken.Int, i);
					return;
				}
				long l;
				if (long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
				{
					Add(JsonToken.Long, l);
					return;
				}
			}
			double d;
			if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			{
				throw Error("Invalid number '" + s + "'");
			}
			Add(JsonToken.Double, d);
		}

		private string ParseString()
		{
			char quote = _text[_pos++];
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (_pos >= _text.Length)
				{
					throw Error("Unterminated string");
				}
				char c = _text[_pos++];
				if (c == quote)
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (_pos >= _text.Length)
				{
					throw Error("Unterminated string");
				}
				char e = _text[_pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						int code;
						if (_pos + 4 > _text.Length || !int.TryParse(_text.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
						{
							throw Error("Invalid \\u escape");
						}
						sb.Append((char)code);
						_pos += 4;
						break;
					// Any other escaped character stands for itself here, so \x gives x, while
					// LitJson's lexer rejects escapes outside its set.
					default: sb.Append(e); break;
				}
			}
		}
	}
}
