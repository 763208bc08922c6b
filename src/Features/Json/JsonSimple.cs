/*
 * Collects key/value pairs and serializes them as a JSON object through JsonWriter, recursing into
 * nested JsonSimple values, lists of them and other enumerables. A public entry point creates one
 * writer over a StringBuilder, and the private Append and WriteObj share that writer, so the
 * indentation choice holds for the whole nested output. A value of a type that WriteObj does not
 * match throws during serialization, not when it is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ZalmeMex.CustLibs.jsonCF;

namespace ZalmeMex.Features.Json
{
    public class JsonSimple
    {
        private readonly Dictionary<string, object> _keyPairs;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each key can be set only once per instance.
        /// </summary>
        public void Add(string key, object o)
        {
            _keyPairs.Add(key, o);
        }

        /// <summary>
        /// Wraps all objects in one shared array; SeparateElements is called before every object
        /// except the first.
        /// </summary>
        public static StringBuilder GetStringBuilderFromList(List<JsonSimple> list, bool withReturnAndIndent)
        {
            var strb = new StringBuilder();
            using (var writer = new JsonWriter(strb, withReturnAndIndent))
            {
                var start = true;
                writer.BeginArray();
                foreach (var keyPair in list)
                {
                    if (!start) writer.SeparateElements();
                    else start = false;
                    keyPair.Append(writer);
                }

                writer.EndArray();
            }

            return strb;
        }

        public StringBuilder GetStringBuilder(bool withReturn)
        {
            var strb = new StringBuilder();
            AppendOnStringBuilder(strb, withReturn);
            return strb;
        }

        /// <summary>
        /// Writes onto the caller's builder after whatever it already holds, and the writer is
        /// disposed before returning.
        /// </summary>
        public void AppendOnStringBuilder(StringBuilder str, bool withReturn)
        {
            using (var writer = new JsonWriter(str, withReturn))
            {
                Append(writer);
            }
        }

        /// <summary>
        /// Used for both top-level and nested objects, always with the writer of the outermost
        /// call.
        /// </summary>
        private void Append(JsonWriter writer)
        {
            writer.BeginObject();
            var start = true;
            foreach (var keyPair in _keyPairs)
            {
                if (!start) writer.SeparateElements();
                else start = false;
                writer.WriteKey(keyPair.Key);
                WriteObj(keyPair.Value, writer);
            }

            writer.EndObject();
        }

        /// <summary>
        /// Test order matters. String is checked before IEnumerable, because a string is enumerable
        /// and would otherwise be written as an array of chars, and List&lt;JsonSimple&gt; is
        /// caught before the general enumerable case.
        /// </summary>
        private void WriteObj(object value, JsonWriter writer)
        {
            if (value == null)
            {
                writer.WriteNull();
            }
            else if (value is string)
            {
                writer.WriteString((string) value);
            }
            else if (value is int
                     || value is long
                     || value is short
                     || value is float
                     || value is byte
                     || value is sbyte
                     || value is uint
                     || value is ulong
                     || value is ushort
                     || value is double
                     || value is decimal)
            {
                // A NaN float, or a NaN or infinite double, becomes JSON null. Floats and
                // doubles are written with two decimals in invariant culture, e.g. 3.14159 becomes
                // "3.14".
                if (value is float)
                {
                    var temp = (float) value;
                    if (float.IsNaN(temp)) //Patch to handle the case nan
                        writer.WriteRaw("null");
                    else
                        writer.WriteRaw(((float) value).ToString("F2", CultureInfo.InvariantCulture));
                }
                else if (value is double)
                {
                    var tempDouble = (double) value;
                    if (double.IsNaN(tempDouble) || double.IsInfinity(tempDouble))
                        writer.WriteRaw("null");
                    else
                        writer.WriteRaw(tempDouble.ToString("F2", CultureInfo.InvariantCulture));
                }
                else
                {
                    // Integer and decimal values use invariant culture, so 1234.5m is written as
                    // 1234.5 whatever the locale.
                    writer.WriteRaw(Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
            else if (value is Enum)
            {
                // Enums are written as their numeric value: a member defined as 2 becomes 2, not
                // its name.
                writer.WriteRaw(((Enum) value).ToString("d"));
            }
            else if (value is char valuechar)
            {
                writer.WriteChar(valuechar);
            }
            else if (value is bool flag)
            {
                writer.WriteBool(flag);
            }
            else if (value is DateTime)
            {
                writer.WriteDate((DateTime) value);
            }
            else if (value is JsonSimple)
            {
                ((JsonSimple) value).Append(writer);
            }
            else if (value is List<JsonSimple>)
            {
                //Does not use of IEnumerable here. Otherwise, the \r\n added are serialized as ASCII character in addresses "\r\n"
                var start = true;
                writer.BeginArray();
                var outVar = (List<JsonSimple>) value;
                foreach (var keyPair in outVar)
                {
                    if (!start) writer.SeparateElements();
                    else start = false;
                    keyPair.Append(writer);
                }

                writer.EndArray();
            }
            else if (value is IEnumerable)
            {
                SerializeEnumerable((IEnumerable) value, writer);
            }
            else
            {
                // Any other type stops serialization with this exception.
                throw new Exception("Unsupported object");
            }
        }

        /// <summary>
        /// Enumerator version of the array logic: the first element is written without a separator
        /// and each later one after SeparateElements. Elements go back through WriteObj, so nested
        /// collections recurse.
        /// </summary>
        private void SerializeEnumerable(IEnumerable value, JsonWriter writer)
        {
            writer.BeginArray();

            var e = value.GetEnumerator();
            if (e.MoveNext()) WriteObj(e.Current, writer);
            while (e.MoveNext())
            {
                writer.SeparateElements();
                WriteObj(e.Current, writer);
            }

            writer.EndArray();
        }

        /// <summary>
        /// Starts empty; pairs come only through Add.
        /// </summary>
        public JsonSimple()
        {
            _keyPairs = new Dictionary<string, object>();
        }
    }
}
