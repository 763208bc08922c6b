using System;
using System.Collections.Generic;
using System.Globalization;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ExpressionEvaluation
{
    /// <summary>
    /// A user expression ("@(data12)*2", "@(al3) and @(data5) > 48.5", "False") evaluated against
    /// the values of its variables. Each "@(name)" stands for Variables[name]; the equipment fills
    /// Variables before each evaluation. Numbers are computed as double; comparisons, "and", "or",
    /// "not" (also &amp;&amp;, ||, !) and the words True/False give bool. A variable holding the
    /// text "True" or "False" counts as a bool, any other text that reads as a number as that
    /// number.
    /// </summary>
    public class ExpressionEval
    {
        public readonly CompasGlobals CompasMonitoringGlobals;
        /// <summary>
        /// Read anew by each Evaluate call, so it may change between evaluations; null is treated
        /// as empty text, which fails with an unexpected end.
        /// </summary>
        public string Expression;
        /// <summary>
        /// Handed to each Parser by reference, not copied. Keys are matched case-sensitively,
        /// exactly as written between "@(" and ")".
        /// </summary>
        public Dictionary<string, object> Variables;

        public ExpressionEval(CompasGlobals compasGlobals)
            : this("", compasGlobals)
        {
        }

        public ExpressionEval(string expression)
            : this(expression, null)
        {
        }

        public ExpressionEval(string expression, CompasGlobals compasGlobals)
        {
            Expression = expression;
            CompasMonitoringGlobals = compasGlobals;
            Variables = new Dictionary<string, object>();
        }

        /// <summary>
        /// Adds the name or overwrites its earlier value; the value is only converted when the
        /// expression reads it, through Normalise.
        /// </summary>
        public void SetVariable(string name, object value)
        {
            Variables[name] = value;
        }

        /// <summary>
        /// Computes the expression; throws on a syntax error, an unknown variable or an operation
        /// between values of the wrong kinds.
        /// </summary>
        public object Evaluate()
        {
            Parser parser = new Parser(Expression ?? "", Variables);
            // ParseOr is the lowest-precedence rule, so it takes as much text as the grammar
            // allows.
            object result = parser.ParseOr();
            parser.SkipSpaces();
            // Anything left over is a syntax error: "1 2" stops after 1, and "1 < 2 < 3" leaves "<
            // 3", since each comparison takes only one operator.
            if (!parser.AtEnd)
                throw new FormatException("Unexpected '" + parser.Rest + "' in expression: " + Expression);
            return result;
        }

        /// <summary>
        /// The result as a bool: a number is true when not zero.
        /// </summary>
        public bool EvaluateBool()
        {
            return ToBool(Evaluate());
        }

        static bool ToBool(object value)
        {
            if (value is bool)
                return (bool)value;
            return ToDouble(value) != 0.0;
        }

        /// <summary>
        /// Bools count as 1 and 0, so "True + 1" gives 2.0; other values go through Convert with
        /// the invariant culture.
        /// </summary>
        static double ToDouble(object value)
        {
            if (value is double)
                return (double)value;
            if (value is bool)
                return (bool)value ? 1.0 : 0.0;
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Brings a variable's value to a bool or a double; other text stays text.
        /// </summary>
        static object Normalise(object value)
        {
            // A variable set to null reads as the number 0.
            if (value == null)
                return 0.0;
            if (value is bool || value is double)
                return value;
            string text = value as string;
            if (text != null)
            {
                string trimmed = text.Trim();
                // Case and surrounding spaces are ignored, so " true " becomes the bool true.
                if (string.Equals(trimmed, "True", StringComparison.OrdinalIgnoreCase))
                    return true;
                if (string.Equals(trimmed, "False", StringComparison.OrdinalIgnoreCase))
                    return false;
                double number;
                // Uses the invariant culture: "48.5" becomes 48.5, while "48,5" stays text and can
                // then only be compared for equality.
                if (double.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return number;
                // The untrimmed original is kept, so an equality test between two text variables
                // sees their spaces.
                return text;
            }
            if (value is IConvertible)
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        /// <summary>
        /// Recursive descent over: or := and ("or"|"||" and)*; and := not ("and"|"&amp;&amp;" not)*;
        /// not := ("not"|"!") not | comparison; comparison := sum (op sum)?; sum := product
        /// (("+"|"-") product)*; product := unary (("*"|"/"|"%") unary)*; unary := "-" unary | atom.
        /// </summary>
        class Parser
        {
            readonly string _text;
            readonly Dictionary<string, object> _variables;
            /// <summary>
            /// Index of the next unread character. It only moves forward, except when ParseAtom
            /// rewinds before throwing.
            /// </summary>
            int _pos;

            public Parser(string text, Dictionary<string, object> variables)
            {
                _text = text;
                _variables = variables;
            }

            public bool AtEnd
            {
                get { return _pos >= _text.Length; }
            }

            public string Rest
            {
                get { return _text.Substring(_pos); }
            }

            public void SkipSpaces()
            {
                while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                    _pos++;
            }

            /// <summary>
            /// Exact, case-sensitive match after spaces. On a mismatch the position stays just
            /// after the skipped spaces, which changes nothing, because every reader skips them
            /// anyway.
            /// </summary>
            bool TakeSymbol(string symbol)
            {
                SkipSpaces();
                if (string.CompareOrdinal(_text, _pos, symbol, 0, symbol.Length) != 0)
                    return false;
                _pos += symbol.Length;
                return true;
            }

            /// <summary>
            /// Case-insensitive and whole-word: the next character must not be a letter, digit or
            /// '_', so "order" is not read as "or", while "TRUE" does match True.
            /// </summary>
            bool TakeWord(string word)
            {
                SkipSpaces();
                if (_pos + word.Length > _text.Length)
                    return false;
                if (string.Compare(_text, _pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
                    return false;
                int end = _pos + word.Length;
                if (end < _text.Length && (char.IsLetterOrDigit(_text[end]) || _text[end] == '_'))
                    return false;
                _pos = end;
                return true;
            }

            /// <summary>
            /// Both sides are always parsed and combined with the non-short-circuit |, because the
            /// right operand's text must be consumed either way; a failing right side throws even
            /// when the left is true.
            /// </summary>
            public object ParseOr()
            {
                object left = ParseAnd();
                while (TakeSymbol("||") || TakeWord("or"))
                {
                    object right = ParseAnd();
                    left = ToBool(left) | ToBool(right);
                }
                return left;
            }

            /// <summary>
            /// Same scheme as ParseOr, one level tighter, so "a or b and c" groups as a or (b and
            /// c).
            /// </summary>
            object ParseAnd()
            {
                object left = ParseNot();
                while (TakeSymbol("&&") || TakeWord("and"))
                {
                    object right = ParseNot();
                    left = ToBool(left) & ToBool(right);
                }
                return left;
            }

            /// <summary>
            /// "not" binds looser than comparisons, so "not @(x) &gt; 3" negates the whole
            /// comparison. It recurses, so "not not True" gives True.
            /// </summary>
            object ParseNot()
            {
                if (TakeWord("not"))
                    return !ToBool(ParseNot());
                SkipSpaces();
                // '!' counts as negation only when no '=' follows it, which leaves "!=" to
                // ParseComparison.
                if (_pos + 1 < _text.Length && _text[_pos] == '!' && _text[_pos + 1] != '=')
                {
                    _pos++;
                    return !ToBool(ParseNot());
                }
                return ParseComparison();
            }

            object ParseComparison()
            {
                object left = ParseSum();
                // Two-character operators are tried first, so "<=" is not read as "<" followed by
                // "="; "=" and "==" both test equality, and "<>" and "!=" both test inequality.
                string[] operators = { "<=", ">=", "==", "!=", "<>", "<", ">", "=" };
                foreach (string op in operators)
                {
                    if (TakeSymbol(op))
                        return Compare(left, ParseSum(), op);
                }
                return left;
            }

            static bool Compare(object left, object right, string op)
            {
                int order;
                if (left is string || right is string)
                {
                    if (op != "==" && op != "=" && op != "!=" && op != "<>")
                        throw new FormatException("Text can only be compared for equality");
                    order = string.CompareOrdinal(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture));
                }
                else if (left is bool && right is bool)
                {
                    order = ((bool)left).CompareTo((bool)right);
                }
                else
                {
                    order = ToDouble(left).CompareTo(ToDouble(right));
                }

                switch (op)
                {
                    case "<": return order < 0;
                    case "<=": return order <= 0;
                    case ">": return order > 0;
                    case ">=": return order >= 0;
                    case "!=":
                    case "<>": return order != 0;
                    default: return order == 0;
                }
            }

            /// <summary>
            /// Left-associative: "10 - 3 - 2" gives 5.
            /// </summary>
            object ParseSum()
            {
                object left = ParseProduct();
                while (true)
                {
                    if (TakeSymbol("+"))
                        left = ToDouble(left) + ToDouble(ParseProduct());
                    else if (TakeSymbol("-"))
                        left = ToDouble(left) - ToDouble(ParseProduct());
                    else
                        return left;
                }
            }

            /// <summary>
            /// Double arithmetic does not throw here: "5 / 0" gives infinity, "5 % 0" gives NaN,
            /// and "7 % 3" gives 1.
            /// </summary>
            object ParseProduct()
            {
                object left = ParseUnary();
                while (true)
                {
                    if (TakeSymbol("*"))
                        left = ToDouble(left) * ToDouble(ParseUnary());
                    else if (TakeSymbol("/"))
                        left = ToDouble(left) / ToDouble(ParseUnary());
                    else if (TakeSymbol("%"))
                        left = ToDouble(left) % ToDouble(ParseUnary());
                    else
                        return left;
                }
            }

            /// <summary>
            /// A sign binds tighter than '*': "-2 * 3" is (-2) * 3, and "--2" is 2.
            /// </summary>
            object ParseUnary()
            {
                if (TakeSymbol("-"))
                    return -ToDouble(ParseUnary());
                if (TakeSymbol("+"))
                    return ToDouble(ParseUnary());
                return ParseAtom();
            }

            object ParseAtom()
            {
                SkipSpaces();
                if (AtEnd)
                    throw new FormatException("Unexpected end of expression");

                // The name is all the text up to the next ')', spaces included, so "@( a )" looks
                // up " a ".
                if (TakeSymbol("@("))
                {
                    int end = _text.IndexOf(')', _pos);
                    if (end == -1)
                        throw new FormatException("Missing ')' after '@('");
                    string name = _text.Substring(_pos, end - _pos);
                    _pos = end + 1;
                    object value;
                    if (!_variables.TryGetValue(name, out value))
                        throw new KeyNotFoundException("Unknown variable '" + name + "'");
                    return Normalise(value);
                }

                // A bracket restarts at the lowest precedence.
                if (TakeSymbol("("))
                {
                    object inner = ParseOr();
                    if (!TakeSymbol(")"))
                        throw new FormatException("Missing ')'");
                    return inner;
                }

                if (TakeWord("True"))
                    return true;
                if (TakeWord("False"))
                    return false;

                // Scans digits and dots, then an optional exponent with its sign, so "2.5e-3"
                // gives 0.0025. A leading sign is left to ParseUnary.
                int start = _pos;
                while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
                    _pos++;
                if (_pos < _text.Length && (_text[_pos] == 'e' || _text[_pos] == 'E'))
                {
                    _pos++;
                    if (_pos < _text.Length && (_text[_pos] == '+' || _text[_pos] == '-'))
                        _pos++;
                    while (_pos < _text.Length && char.IsDigit(_text[_pos]))
                        _pos++;
                }
                double number;
                // TryParse judges the scanned run: "1.2.3" is scanned whole but fails, and an
                // empty run also fails. The position is reset so the message shows the offending
                // text.
                if (_pos > start && double.TryParse(_text.Substring(start, _pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return number;
                _pos = start;
                throw new FormatException("Unexpected '" + Rest + "' in expression");
            }
        }
    }
}
