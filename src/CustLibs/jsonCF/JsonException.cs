/*
 * An exception type for this JSON library, built like a standard Exception.
 */
using System;

namespace ZalmeMex.CustLibs.jsonCF
{
    public class JsonException : Exception
    {
        public JsonException()
        {
        }

        public JsonException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying exception as the inner cause.
        /// </summary>
        public JsonException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
