using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace ZalmeMex.CustLibs.jsonCF
{
    /// <summary>
    /// Writes an instance as JSON: null, strings, numbers, booleans, dates, enums (as their number),
    /// dictionaries (as objects), sequences (as arrays), and any other object as an object of its
    /// instance fields. The fields are those declared on the instance's own class, and those of its
    /// base classes too when the class carries [SerializeIncludingBase]. A field whose name starts
    /// with the field prefix is written without it.
    /// </summary>
    public static class JsonSerializer
    {
        public static void Serialize(JsonWriter writer, Object instance, String fieldPrefix)
        {
            Serialize(writer, instance, fieldPrefix, null);
        }

        /// <summary>
        /// As Serialize, calling back before each field: false leaves the field out, and the value
        /// may be replaced.
        /// </summary>
        public static void Serialize(JsonWriter writer, Object instance, String fieldPrefix, PreFieldSerializingDelegate callback)
        {
            WriteValue(writer, instance, fieldPrefix ?? String.Empty, callback);
        }

        private static void WriteValue(JsonWriter writer, Object value, String fieldPrefix, PreFieldSerializingDelegate callback)
        {
            if (value == null || value is DBNull)
            {
                writer.WriteNull();
            }
            else if (value is String)
            {
                writer.WriteString((String)value);
            }
            else if (value is Char)
            {
                writer.WriteChar((Char)value);
            }
            else if (value is bool)
            {
                writer.WriteBool((bool)value);
            }
            else if (value is DateTime)
            {
                writer.WriteDate((DateTime)value);
            }
            else if (value is Enum)
            {
                writer.WriteRaw(((Enum)value).ToString("d"));
            }
            else if (value is float || value is double)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // JSON has no NaN nor infinity.
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    writer.WriteNull();
                }
                else
                {
                    writer.WriteRaw(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
                }
            }
            else if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
            {
                writer.WriteRaw(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                writer.BeginObject();
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first)
                    {
                        writer.SeparateElements();
                    }
                    first = false;
                    writer.WriteKey(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(writer, entry.Value, fieldPrefix, callback);
                }
                writer.EndObject();
            }
            else if (value is IEnumerable)
            {
                writer.BeginArray();
                bool first = true;
                foreach (Object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        writer.SeparateElements();
                    }
                    first = false;
                    WriteValue(writer, item, fieldPrefix, callback);
                }
                writer.EndArray();
            }
            else
            {
                WriteObject(writer, value, fieldPrefix, callback);
            }
        }

        private static void WriteObject(JsonWriter writer, Object instance, String fieldPrefix, PreFieldSerializingDelegate callback)
        {
            writer.BeginObject();
            bool first = true;
            foreach (FieldInfo field in GetSerializedFields(instance.GetType()))
            {
                String name = JsonName(field, fieldPrefix);
                Object fieldValue = field.GetValue(instance);
                if (callback != null && !callback(name, ref fieldValue))
                {
                    continue;
                }
                if (!first)
                {
                    writer.SeparateElements();
                }
                first = false;
                writer.WriteKey(name);
                WriteValue(writer, fieldValue, fieldPrefix, callback);
            }
            writer.EndObject();
        }

        /// <summary>
        /// The instance fields written for a type, base classes first when it carries
        /// [SerializeIncludingBase]. Fields marked [NonSerialized] stay out.
        /// </summary>
        internal static List<FieldInfo> GetSerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            if (IncludesBase(type) && type.BaseType != null && type.BaseType != typeof(Object))
            {
                fields.AddRange(GetSerializedFields(type.BaseType));
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsNotSerialized)
                {
                    fields.Add(field);
                }
            }
            return fields;
        }

        /// <summary>
        /// The name a field takes in JSON: an auto-property's field takes the property's name, and
        /// the field prefix is cut from the front.
        /// </summary>
        internal static String JsonName(FieldInfo field, String fieldPrefix)
        {
            String name = field.Name;
            if (name.StartsWith("<"))
            {
                int end = name.IndexOf('>');
                if (end > 1)
                {
                    name = name.Substring(1, end - 1);
                }
            }
            if (!String.IsNullOrEmpty(fieldPrefix) && name.StartsWith(fieldPrefix) && name.Length > fieldPrefix.Length)
            {
                name = name.Substring(fieldPrefix.Length);
            }
            return name;
        }

        /// <summary>
        /// The SerializeIncludingBaseAttribute is recognised by its name.
        /// </summary>
        private static bool IncludesBase(Type type)
        {
            foreach (Object attribute in type.GetCustomAttributes(false))
            {
                if (attribute.GetType().Name == "SerializeIncludingBaseAttribute")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
