/*
 * Splits program text into words, one per call. Each Read call skips carriage returns and
 * comments, then yields either a line end, a run of blanks or a word through TakeWord, and leaves
 * it in Word. _position and _currentLine carry the scan from one call to the next, and Next and
 * CountLines serve the comment branches.
 */
namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    /// <summary>
    /// Cuts a program text into words: names and numbers (letters, digits, '_', '.', '#'), quoted
    /// strings, delimiters, operators (":=", "&lt;=", "&gt;=", "&lt;&gt;" and single signs), and,
    /// while DisplayNonPrintStrings is set, the runs of spaces and tabs and the line ends.
    /// Comments (* ... *) and // ... are skipped. LineNumber is the line (from 1) of the last word.
    /// </summary>
    public class STExtractor
    {
        private readonly string _text;
        private int _position;
        /// <summary>
        /// The line under _position. It is raised at each '\n' read and at each one inside a block
        /// comment.
        /// </summary>
        private uint _currentLine;

        public string Word;
        public uint LineNumber;
        public bool DisplayNonPrintStrings;

        public STExtractor(string text)
        {
            _text = text ?? "";
            _position = 0;
            _currentLine = 1;
            Word = "";
            LineNumber = 1;
            DisplayNonPrintStrings = true;
        }

        /// <summary>
        /// Moves to the next word; at the end of the text Word becomes "" and false is returned.
        /// </summary>
        public bool Read()
        {
            while (_position < _text.Length)
            {
                char c = _text[_position];
                // Set before anything is skipped, so a word after a comment gets its own line, and
                // a "\n" word carries the line it ends: "a\nb" gives "a" on 1, "\n" on 1 and "b"
                // on 2.
                LineNumber = _currentLine;

                // '\r' never becomes a word, so "\r\n" yields a single "\n".
                if (c == '\r')
                {
                    _position++;
                    continue;
                }
                if (c == '\n')
                {
                    _position++;
                    _currentLine++;
                    if (DisplayNonPrintStrings)
                    {
                        Word = "\n";
                        return true;
                    }
                    continue;
                }
                if (c == ' ' || c == '\t')
                {
                    int start = _position;
                    while (_position < _text.Length && (_text[_position] == ' ' || _text[_position] == '\t'))
                        _position++;
                    if (DisplayNonPrintStrings)
                    {
                        Word = _text.Substring(start, _position - start);
                        return true;
                    }
                    continue;
                }
                if (Next("(*"))
                {
                    // An unclosed block comment runs to the end of the text. Its line ends are
                    // counted so that later line numbers stay right.
                    int end = _text.IndexOf("*)", _position + 2, System.StringComparison.Ordinal);
                    end = end == -1 ? _text.Length : end + 2;
                    CountLines(_position, end);
                    _position = end;
                    continue;
                }
                // Stops at the '\n', which is then read as a line end of its own.
                if (Next("//"))
                {
                    while (_position < _text.Length && _text[_position] != '\n')
                        _position++;
                    continue;
                }

                Word = TakeWord();
                return true;
            }

            Word = "";
            LineNumber = _currentLine;
            return false;
        }

        private bool Next(string s)
        {
            return string.CompareOrdinal(_text, _position, s, 0, s.Length) == 0;
        }

        private void CountLines(int from, int to)
        {
            for (int i = from; i < to; i++)
            {
                if (_text[i] == '\n')
                    _currentLine++;
            }
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '#';
        }

        private string TakeWord()
        {
            int start = _position;
            char c = _text[_position];

            // '.' and '#' are word characters, so "1.5", "T#5s" and "a.b" each come out as one
            // word.
            if (IsWordChar(c))
            {
                while (_position < _text.Length && IsWordChar(_text[_position]))
                    _position++;
                return _text.Substring(start, _position - start);
            }
            if (c == '\'')
            {
                // The quotes are part of the word. An unclosed string runs to the end of the text,
                // and "'it''s'" reads as "'it'" then "'s'".
                int end = _text.IndexOf('\'', _position + 1);
                _position = end == -1 ? _text.Length : end + 1;
                return _text.Substring(start, _position - start);
            }
            // Two-character operators, "**" among them, are tried before falling back to a single
            // character, so ":=" is one word and ":" alone is another.
            foreach (string op in new[] { ":=", "<=", ">=", "<>", "**" })
            {
                if (Next(op))
                {
                    _position += op.Length;
                    return op;
                }
            }
            _position++;
            return c.ToString();
        }
    }
}
