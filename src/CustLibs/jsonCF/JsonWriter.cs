using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZalmeMex.CustLibs.jsonCF
{
    /// <summary>
    /// Writes JSON tokens to a file, a TextWriter or a StringBuilder, one call per token: the caller
    /// (JsonSerializer, JsonSimple) places the separators. With withReturnAndIndent, each member and
    /// each array item starts on its own line, indented by two spaces per level.
    /// </summary>
    public class JsonWriter : JsonTokens, IDisposable
    {
        private const String Indent = "  ";

        private readonly TextWriter _writer;
        private readonly bool _ownsWriter;
        private readonly bool _withReturnAndIndent;
        private int _level;
        private bool _lineToStart;

        /// <summary>
        /// Writes into a new file (an existing one is overwritten), in UTF-8.
        /// </summary>
        public JsonWriter(String file, bool withReturnAndIndent)
            : this(new StreamWriter(file, false, new UTF8Encoding(false)), withReturnAndIndent, true)
        {
        }

        /// <summary>
        /// Writes into the caller's TextWriter, which is flushed, not closed, on Dispose.
        /// </summary>
        public JsonWriter(TextWriter writer, bool withReturnAndIndent)
            : this(writer, withReturnAndIndent, false)
        {
        }

        /// <summary>
        /// Appends to the caller's StringBuilder.
        /// </summary>
        public JsonWriter(StringBuilder builder, bool withReturnAndIndent)
            : this(new StringWriter(builder, CultureInfo.InvariantCulture), withReturnAndIndent, true)
        {
        }

        private JsonWriter(TextWriter writer, bool withReturnAndIndent, bool ownsWriter)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            _writer = writer;
            _withReturnAndIndent = withReturnAndIndent;
            _ownsWriter = ownsWriter;
        }

        public void BeginObject()
        {
            StartToken();
            _writer.Write(StartObjectLiteralCharacter);
            Open();
        }

        public void EndObject()
        {
            Close();
            _writer.Write(EndObjectLiteralCharacter);
        }

        public void BeginArray()
        {
            StartToken();
            _writer.Write(StartArrayCharacter);
            Open();
        }

        public void EndArray()
        {
            Close();
            _writer.Write(EndArrayCharacter);
        }

        /// <summary>
        /// Writes the comma between two members or two array items.
        /// </summary>
        public void SeparateElements()
        {
            _writer.Write(ElementSeparator);
            _lineToStart = _withReturnAndIndent;
        }

        /// <summary>
        /// Writes a member name and the colon that follows it.
        /// </summary>
        public void WriteKey(String key)
        {
            StartToken();
            WriteQuoted(key);
            _writer.Write(PairSeparator);
            if (_withReturnAndIndent)
            {
                _writer.Write(' ');
            }
        }

        public void WriteString(String value)
        {
            if (value == null)
            {
                WriteNull();
                return;
            }
            StartToken();
            WriteQuoted(value);
        }

        public void WriteChar(Char value)
        {
            WriteString(value.ToString());
        }

        public void WriteBool(bool value)
        {
            WriteRaw(value ? "true" : "false");
        }

        public void WriteNull()
        {
            WriteRaw("null");
        }

        /// <summary>
        /// Writes a date as a string, in the sortable form 2024-01-31T13:45:00.
        /// </summary>
        public void WriteDate(DateTime value)
        {
            WriteString(value.ToString("s", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text as it is: a number, true, false or null already in JSON form.
        /// </summary>
        public void WriteRaw(String text)
        {
            StartToken();
            _writer.Write(text);
        }

        public void Flush()
        {
            _writer.Flush();
        }

        public void Dispose()
        {
            _writer.Flush();
            if (_ownsWriter)
            {
                _writer.Dispose();
            }
        }

        private void Open()
        {
            _level++;
            _lineToStart = _withReturnAndIndent;
        }

        private void Close()
        {
            _level--;
            // An empty object or array closes on the same line: {} or [].
            if (_withReturnAndIndent && !_lineToStart)
            {
                NewLine();
            }
            _lineToStart = false;
        }

        private void StartToken()
        {
            if (_lineToStart)
            {
                NewLine();
                _lineToStart = false;
            }
        }

        private void NewLine()
        {
            _writer.Write("\r\n");
            for (int i = 0; i < _level; i++)
            {
                _writer.Write(Indent);
            }
        }

        private void WriteQuoted(String text)
        {
            _writer.Write(StringDelimiter);
            foreach (Char c in text)
            {
                switch (c)
                {
                    case '"': _writer.Write("\\\""); break;
                    case '\\': _writer.Write("\\\\"); break;
                    case '\b': _writer.Write("\\b"); break;
                    case '\f': _writer.Write("\\f"); break;
                    case '\n': _writer.Write("\\n"); break;
                    case '\r': _writer.Write("\\r"); break;
                    case '\t': _writer.Write("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            _writer.Write("\\u" + ((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            _writer.Write(c);
                        }
                        break;
                }
            }
            _writer.Write(StringDelimiter);
        }
    }
}
