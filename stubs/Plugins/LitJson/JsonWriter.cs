// Stand-in for the LitJson fork's JsonWriter (not LitJson's code): writes compact JSON text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace LitJson
{
	public class JsonWriter
	{
		private readonly TextWriter _writer;
		// One entry per open object or array: true once it holds a member.
		private readonly Stack<bool> _hasItems = new Stack<bool>();
		private readonly Stack<bool> _inObject = new Stack<bool>();
		private bool _afterName;

		public JsonWriter() : this(new StringBuilder())
		{
		}

		public JsonWriter(StringBuilder sb) : this(new StringWriter(sb, CultureInfo.InvariantCulture))
		{
		}

		public JsonWriter(TextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			_writer = writer;
		}

		public TextWriter TextWriter
		{
			get { return _writer; }
		}

		private void BeforeValue()
		{
			if (_afterName)
			{
				_afterName = false;
				return;
			}
			if (_inObject.Count > 0)
			{
				if (_inObject.Peek())
				{
					throw new JsonException("A property name is needed before a value inside an object");
				}
				if (_hasItems.Peek())
				{
					_writer.Write(',');
				}
				_hasItems.Pop();
				_hasItems.Push(true);
			}
		}

		public void WritePropertyName(string name)
		{
			if (_inObject.Count == 0 || !_inObject.Peek() || _afterName)
			{
				throw new JsonException("A property name is only allowed directly inside an object");
			}
			if (_hasItems.Peek())
			{
				_writer.Write(',');
			}
			_hasItems.Pop();
			_hasItems.Push(true);
			WriteString(name);
			_writer.Write(':');
			_afterName = true;
		}

		public void WriteObjectStart()
		{
			BeforeValue();
			_writer.Write('{');
			_hasItems.Push(false);
			_inObject.Push(true);
		}

		public void WriteObjectEnd()
		{
			if (_inObject.Count == 0 || !_inObject.Peek() || _afterName)
			{
				throw new JsonException("Can't close an object here");
			}
			_writer.Write('}');
			_hasItems.Pop();
			_inObject.Pop();
		}

		public void WriteArrayStart()
		{
			BeforeValue();
			_writer.Write('[');
			_hasItems.Push(false);
			_inObject.Push(false);
		}

		public void WriteArrayEnd()
		{
			if (_inObject.Count == 0 || _inObject.Peek())
			{
				throw new JsonException("Can't close an array here");
			}
			_writer.Write(']');
			_hasItems.Pop();
			_inObject.Pop();
		}

		public void Write(bool value)
		{
			BeforeValue();
			_writer.Write(value ? "true" : "false");
		}

		public void Write(int value)
		{
			BeforeValue();
			_writer.Write(value.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(long value)
		{
			BeforeValue();
			_writer.Write(value.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(ulong value)
		{
			BeforeValue();
			_writer.Write(value.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(decimal value)
		{
			BeforeValue();
			_writer.Write(value.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(float value)
		{
			BeforeValue();
			WriteNumberText(value.ToString("R", CultureInfo.InvariantCulture));
		}

		public void Write(double value)
		{
			BeforeValue();
			WriteNumberText(value.ToString("R", CultureInfo.InvariantCulture));
		}

		public void Write(string value)
		{
			BeforeValue();
			if (value == null)
			{
				_writer.Write("null");
			}
			else
			{
				WriteString(value);
			}
		}

		// Writes JSON null.
		public void WriteNull()
		{
			BeforeValue();
			_writer.Write("null");
		}

		/// <summary>
		/// NaN and Infinity are written bare here, because the 'N' and 'I' checks skip the ".0",
		/// while LitJson's writer appends ".0" to them, since they hold no '.' or 'E'.
		/// </summary>
		private void WriteNumberText(string text)
		{
			_writer.Write(text);
			// A whole number keeps a fraction, so it reads back as a double.
			if (text.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0)
			{
				_writer.Write(".0");
			}
		}

		private void WriteString(string s)
		{
			_writer.Write('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': _writer.Write("\\\""); break;
					case '\\': _writer.Write("\\\\"); break;
					case '\n': _writer.Write("\\n"); break;
					case '\r': _writer.Write("\\r"); break;
					case '\t': _writer.Write("\\t"); break;
					case '\b': _writer.Write("\\b"); break;
					case '\f': _writer.Write("\\f"); break;
					default:
						if (c < 32 || c > 126)
						{
							_writer.Write("\\u");
							_writer.Write(((int)c).ToString("X4", CultureInfo.InvariantCulture));
						}
						else
						{
							_writer.Write(c);
						}
						break;
				}
			}
			_writer.Write('"');
		}

		public void Reset()
		{
			_hasItems.Clear();
			_inObject.Clear();
			_afterName = false;
			StringWriter sw = _writer as StringWriter;
			if (sw != null)
			{
				sw.GetStringBuilder().Clear();
			}
		}

		public override string ToString()
		{
			StringWriter sw = _writer as StringWriter;
			return sw != null ? sw.ToString() : string.Empty;
		}
	}
}
