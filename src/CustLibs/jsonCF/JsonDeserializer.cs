/*
 * Turns the value tree a JsonReader returns into typed objects. Deserialize reads one value and
 * passes it to ConvertTo, which works from the target type: nulls and scalars are converted in
 * place, lists go to ToCollection and string-keyed maps go to ToObject. ToCollection and ToObject
 * call ConvertTo again for every item or member, so nesting of any depth follows the declared
 * types. The field prefix travels unchanged to every level, and FindField matches JSON names
 * against what JsonSerializer.JsonName produces for each field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace ZalmeMex.CustLibs.jsonCF
{
    /// <summary>
    /// Builds an instance of a type from the JSON a JsonReader reads: an object fills the fields
    /// (of any access, on the type and its base classes; the field prefix may stand before the JSON
    /// name) or else the writable properties of the same name; members the type lacks are skipped.
    /// Arrays fill arrays and lists, objects fill dictionaries too, and numbers, strings and
    /// booleans are converted to the field's type.
    /// </summary>
    public static class JsonDeserializer
    {
        public static T Deserialize<T>(JsonReader reader)
        {
            return Deserialize<T>(reader, String.Empty);
        }

        /// <summary>
        /// A null prefix is treated as empty, and the final cast throws when the converted value
        /// isn't a T.
        /// </summary>
        public static T Deserialize<T>(JsonReader reader, String fieldPrefix)
        {
            return (T)ConvertTo(reader.ReadValue(), typeof(T), fieldPrefix ?? String.Empty);
        }

        private static Object ConvertTo(Object value, Type type, String fieldPrefix)
        {
            // JSON null gives the type's default: 0 for an int, false for a bool, null for a class
            // and, since an empty nullable boxes to null, null for an int?.
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            // A nullable target converts to its underlying type: 5 for an int? is converted as an
            // int.
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return ConvertTo(value, underlying, fieldPrefix);
            }
            if (type == typeof(Object))
            {
                return Plain(value);
            }
            if (type == typeof(String))
            {
                // bool.ToString gives "True", so booleans are written out in JSON's lower case
                // instead.
                if (value is bool)
                {
                    return ((bool)value) ? "true" : "false";
                }
                return value.ToString();
            }
            if (type.IsEnum)
            {
                // A number sets the enum by its integer value, and a string is matched to a member
                // name, ignoring case.
                if (value is JsonReader.Number)
                {
                    return Enum.ToObject(type, long.Parse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture));
                }
                return Enum.Parse(type, value.ToString(), true);
            }
            if (type == typeof(bool))
            {
                if (value is bool)
                {
                    return value;
                }
                return bool.Parse(value.ToString());
            }
            if (type == typeof(DateTime))
            {
                // RoundtripKind keeps the kind the text states, so a trailing 'Z' yields
                // DateTimeKind.Utc.
                return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type == typeof(Char))
            {
                // Takes the first character; an empty string throws.
                return value.ToString()[0];
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                // Numbers arrive as JsonReader.Number and are converted from their text in the
                // invariant culture, so "3.5" reads the same on any locale; a string of digits
                // converts the same way.
                return Convert.ChangeType(value.ToString(), type, CultureInfo.InvariantCulture);
            }

            List<Object> items = value as List<Object>;
            if (items != null)
            {
                return ToCollection(items, type, fieldPrefix);
            }
            Dictionary<String, Object> members = value as Dictionary<String, Object>;
            if (members != null)
            {
                return ToObject(members, type, fieldPrefix);
            }
            // Reached when a scalar JSON value meets a type none of the cases above handle, such
            // as a Guid or a class.
            throw new JsonException("Cannot convert '" + value + "' to " + type.Name);
        }

        private static Object ToCollection(List<Object> items, Type type, String fieldPrefix)
        {
            // The array is sized to the item count, and each element is converted to the element
            // type.
            if (type.IsArray)
            {
                Type itemType = type.GetElementType();
                Array array = Array.CreateInstance(itemType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(ConvertTo(items[i], itemType, fieldPrefix), i);
                }
                return array;
            }
            // A generic type with one argument gives the item type, so List<int> gives int;
            // anything else receives its items as Object. An interface such as IList<int> or
            // IEnumerable<int> is replaced by List<int>, because an interface can't be created.
            Type listItemType = typeof(Object);
            if (type.IsGenericType && type.GetGenericArguments().Length == 1)
            {
                listItemType = type.GetGenericArguments()[0];
            }
            if (type.IsInterface)
            {
                type = typeof(List<>).MakeGenericType(listItemType);
            }
            // The true argument allows a non-public parameterless constructor; a created type that
            // isn't an IList throws.
            IList list = Activator.CreateInstance(type, true) as IList;
            if (list == null)
            {
                throw new JsonException("Cannot fill " + type.Name + " from an array");
            }
            foreach (Object item in items)
            {
                list.Add(ConvertTo(item, listItemType, fieldPrefix));
            }
            return list;
        }

        private static Object ToObject(Dictionary<String, Object> members, Type type, String fieldPrefix)
        {
            // Handles map-like targets: any IDictionary, or any generic interface, which becomes
            // Dictionary<String, V>. V is the second generic argument when there are two, else
            // Object, and JSON keys stay strings.
            if (typeof(IDictionary).IsAssignableFrom(type) || (type.IsInterface && type.IsGenericType))
            {
                Type valueType = typeof(Object);
                if (type.IsGenericType && type.GetGenericArguments().Length == 2)
                {
                    valueType = type.GetGenericArguments()[1];
                }
                if (type.IsInterface)
                {
                    type = typeof(Dictionary<,>).MakeGenericType(typeof(String), valueType);
                }
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type, true);
                foreach (KeyValuePair<String, Object> member in members)
                {
                    dictionary[member.Key] = ConvertTo(member.Value, valueType, fieldPrefix);
                }
                return dictionary;
            }

            // Creates other classes through a parameterless constructor of any access. Each JSON
            // member then sets a matching field first, or else a writable, non-indexed property of
            // exactly the member's name. A member matching neither is skipped, and fields missing
            // from the JSON keep what the constructor set.
            Object instance = Activator.CreateInstance(type, true);
            foreach (KeyValuePair<String, Object> member in members)
            {
                FieldInfo field = FindField(type, member.Key, fieldPrefix);
                if (field != null)
                {
                    field.SetValue(instance, ConvertTo(member.Value, field.FieldType, fieldPrefix));
                    continue;
                }
                PropertyInfo property = type.GetProperty(member.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(instance, ConvertTo(member.Value, property.PropertyType, fieldPrefix), null);
                }
            }
            return instance;
        }

        private static FieldInfo FindField(Type type, String name, String fieldPrefix)
        {
            // Walks the type and each base class up to, but not including, Object, asking each
            // only for its own fields, because GetFields on a derived type does not return the
            // private fields of its bases. The first match wins, starting from the most derived
            // type.
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (JsonSerializer.JsonName(field, fieldPrefix) == name)
                    {
                        return field;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A value read for an Object field: numbers become double, the rest stays as read.
        /// </summary>
        private static Object Plain(Object value)
        {
            // Numbers become double, parsed from their invariant text. Lists and dictionaries are
            // returned as read, so numbers nested inside them stay as JsonReader.Number.
            if (value is JsonReader.Number)
            {
                return double.Parse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return value;
        }
    }
}
