using System;
using System.IO;
using System.Globalization;

namespace ZalmeMex.CustLibs.jsonCF
{
    /// <summary>
    /// This class provides static methods to serialize/deserialize an
    /// object instance using a simple 'converter' semantic
    /// </summary>
    public static class JsonConverter
    {
        /// <summary>
        /// Utility method to call the Serialize method and save the result to a file
        /// </summary>
        /// <param name="file">file name</param>
        /// <param name="instance">instance to serialize</param>
        public static void Serialize(String file, Object instance, bool withReturnAndIndent)
        {
            // An empty prefix is passed on, so the two overloads behave the same when no prefix is
            // wanted.
            Serialize(file, instance, String.Empty, withReturnAndIndent);
        }

        /// <summary>
        /// Utility method to call the Serialize method and save the result to a file
        /// </summary>
        /// <param name="file">file name</param>
        /// <param name="instance">instance to serialize</param>
        /// <param name="fieldPrefix">the field prefix for serializing instances with field prefixing</param>
        public static void Serialize(String file, Object instance, String fieldPrefix, bool withReturnAndIndent)
        {
            // Disposing the writer at the end of the using block ends its use of the file, so the
            // file is only complete once this method returns.
            using (var fileWriter = new JsonWriter(file, withReturnAndIndent))
            {
                // Any exception thrown while serializing still disposes the writer, which can
                // leave a partly written file behind.
                JsonSerializer.Serialize(fileWriter, instance, fieldPrefix);
            }
        }

        /// <summary>
        /// Serializes an instance and returns a JSON string
        /// </summary>
        /// <param name="instance">instance to serialize</param>
        /// <param name="withReturnAndIndent">is true if serialization is to have a Return and indented format</param>
        /// <returns>a JSON string</returns>
        public static String Serialize(Object instance, bool withReturnAndIndent = false)
        {
            // Passes an empty prefix rather than null, so the prefixed overload always receives a
            // string.
            return Serialize(instance, String.Empty, withReturnAndIndent);
        }

        /// <summary>
        /// Serializes an instance and returns a JSON string
        /// </summary>
        /// <param name="instance">instance to serialize</param>
        /// <param name="fieldPrefix">the field prefix for serializing instances with field prefixing</param>
        /// <param name="withReturnAndIndent">is true if serialization is to have a Return and indented format</param>
        /// <returns>a JSON string</returns>
        public static String Serialize(Object instance, String fieldPrefix, bool withReturnAndIndent)
        {
            // The invariant culture keeps the text the same on any machine, whatever the local
            // culture is.
            using (var buffer = new StringWriter(CultureInfo.InvariantCulture))
            using (var writer = new JsonWriter(buffer, withReturnAndIndent))
            {
                // The writer writes into this buffer, so the buffer holds the JSON once this call
                // returns.
                JsonSerializer.Serialize(writer, instance, fieldPrefix);
                // The text is read while the writer is still open, before the using blocks dispose
                // it; any output the writer still holds back at this point is not in the returned
                // string.
                return buffer.ToString();
            }
        }

        /// <summary>
        /// Utility method to call the Serialize method and save the result to a file
        /// </summary>
        /// <param name="file">file name</param>
        /// <param name="instance">instance to serialize</param>
        /// <param name="callback">the method to call before serializing each field</param>
        public static void Serialize(String file, Object instance, PreFieldSerializingDelegate callback, bool withReturnAndIndent)
        {
            // Same as the overload without a callback, except that the callback is passed on for
            // each field.
            Serialize(file, instance, String.Empty, callback, withReturnAndIndent);
        }

        /// <summary>
        /// Utility method to call the Serialize method and save the result to a file
        /// </summary>
        /// <param name="file">file name</param>
        /// <param name="instance">instance to serialize</param>
        /// <param name="fieldPrefix">the field prefix for serializing instances with field prefixing</param>
        /// <param name="callback">the method to call before serializing each field</param>
        public static void Serialize(String file, Object instance, String fieldPrefix, PreFieldSerializingDelegate callback, bool withReturnAndIndent)
        {
            // The file is opened and disposed here in the same way as in the overload without a
            // callback.
            using (var fileWriter = new JsonWriter(file, withReturnAndIndent))
            {
                JsonSerializer.Serialize(fileWriter, instance, fieldPrefix, callback);
            }
        }

        /// <summary>
        /// Serializes an instance and returns a JSON string
        /// </summary>
        /// <param name="instance">instance to serialize</param>
        /// <param name="callback">the method to call before serializing each field</param>
        /// <returns>a JSON string</returns>
        public static String Serialize(Object instance, PreFieldSerializingDelegate callback, bool withReturnAndIndent)
        {
            // An empty prefix is passed on, with the callback still applied to each field.
            return Serialize(instance, String.Empty, callback, withReturnAndIndent);
        }

        /// <summary>
        /// Serializes an instance and returns a JSON string
        /// </summary>
        /// <param name="instance">instance to serialize</param>
        /// <param name="fieldPrefix">the field prefix for serializing instances with field prefixing</param>
        /// <param name="callback">the method to call before serializing each field</param>
        /// <returns>a JSON string</returns>
        public static String Serialize(Object instance, String fieldPrefix, PreFieldSerializingDelegate callback, bool withReturnAndIndent)
        {
            // Uses the invariant culture for the same reason as the overload without a callback.
            using (var buffer = new StringWriter(CultureInfo.InvariantCulture))
            using (var writer = new JsonWriter(buffer, withReturnAndIndent))
            {
                JsonSerializer.Serialize(writer, instance, fieldPrefix, callback);
                // The buffer is read before disposal, as in the overload without a callback.
                return buffer.ToString();
            }
        }

        /// <summary>
        /// Deserializes a stream into an instance of a type
        /// </summary>
        /// <typeparam name="T">destination type</typeparam>
        /// <param name="input">stream to read</param>
        /// <returns>instance of a type T</returns>
        public static T Deserialize<T>(Stream input)
        {
            // An empty prefix is passed on, so fields are matched without any prefix.
            return Deserialize<T>(input, String.Empty);
        }

        /// <summary>
        /// Deserializes a stream into an instance of a type
        /// </summary>
        /// <typeparam name="T">destination type</typeparam>
        /// <param name="input">stream to read</param>
        /// <param name="fieldPrefix">the field prefix for deserializing instances with field prefixing</param>
        /// <returns>instance of a type T</returns>
        public static T Deserialize<T>(Stream input, String fieldPrefix)
        {
            // Disposing the reader at the end of the using block may also close the caller's
            // stream.
            using (var fileReader = new JsonReader(input))
            {
                return JsonDeserializer.Deserialize<T>(fileReader, fieldPrefix);
            }
        }

        /// <summary>
        /// Reads a JSON file in the file system and returns the instance of the type referenced
        /// by the stream, which content is expected to be in JSON format
        /// </summary>
        /// <typeparam name="T">destination type</typeparam>
        /// <param name="file">file name</param>
        /// <returns>instance of a type T</returns>
        public static T DeserializeFromFile<T>(String file)
        {
            // An empty prefix is passed on, so fields are matched without any prefix.
            return DeserializeFromFile<T>(file, String.Empty);
        }

        /// <summary>
        /// Reads a JSON file in the file system, with specified fieldPrefix and returns the
        /// instance of the type referenced by the stream, which content is expected to be in JSON format
        /// </summary>
        /// <typeparam name="T">destination type</typeparam>
        /// <param name="file">file name</param>
        /// <param name="fieldPrefix">the field prefix for deserializing instances with field prefixing</param>
        /// <returns>instance of a type T</returns>
        public static T DeserializeFromFile<T>(String file, String fieldPrefix)
        {
            // The stream is created inline and given straight to the reader, so it is only
            // released when the reader is disposed; FileMode.Open throws if the file does not
            // exist.
            using (var fileReader = new JsonReader(new FileStream(file, FileMode.Open, FileAccess.Read)))
            {
                return JsonDeserializer.Deserialize<T>(fileReader, fieldPrefix);

            }
        }

        /// <summary>
        /// Deserializes a JSON to an specific Object type
        /// </summary>
        /// <typeparam name="T">destination type</typeparam>
        /// <param name="json">the JSON to read</param>
        /// <returns>instance of a type T</returns>
        public static T Deserialize<T>(String json)
        {
            // An empty prefix is passed on, so fields are matched without any prefix.
            return Deserialize<T>(json, String.Empty);
        }

        /// <summary>
        /// Deserializes a JSON to an specific Object type
        /// </summary>
        /// <typeparam name="T">destination type</typeparam>
        /// <param name="json">the JSON to read</param>
        /// <param name="fieldPrefix">the field prefix for deserializing instances with field prefixing</param>
        /// <returns>instance of a type T</returns>
        public static T Deserialize<T>(String json, String fieldPrefix)
        {
            // The StringReader constructor throws ArgumentNullException when json is null.
            using (var buffer = new StringReader(json))
            using (var reader = new JsonReader(buffer))
            {
                return JsonDeserializer.Deserialize<T>(reader, fieldPrefix);
            }
        }
    }
}
