/*
 * Converts each item of a sequence, in order, into a new list. Null arguments throw before any
 * item is read.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Modbus.Utility
{
    public static class SequenceUtility
    {
        public static List<TOutput> ToList<TInput, TOutput>(IEnumerable<TInput> sequence, Converter<TInput, TOutput> conversion)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }
            if (conversion == null)
            {
                throw new ArgumentNullException("conversion");
            }
            var result = new List<TOutput>();
            foreach (TInput item in sequence)
            {
                result.Add(conversion(item));
            }
            return result;
        }
    }
}
