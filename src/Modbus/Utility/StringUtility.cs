/*
 * Joins the items of a collection or array into one separator-delimited string. Each item is
 * converted by a caller-supplied converter or, by default, by its ToString. The collection
 * overloads copy into an array with CollectionUtility.ToArray and reuse the array path. That path
 * maps the items with ConvertAll and hands the strings to string.Join.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Modbus.Utility
{
    public static class StringUtility
    {
        public static string Join<T>(string separator, ICollection<T> collection)
        {
            return Join<T>(separator, collection, DefaultConversion);
        }

        public static string Join<T>(string separator, ICollection<T> collection, Converter<T, string> conversion)
        {
            #region Sanity Checks

            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (conversion == null)
            {
                throw new ArgumentNullException("conversion");
            }

            #endregion

            T[] array = CollectionUtility.ToArray(collection);

            return Join<T>(separator, array, conversion);
        }

        public static string Join<T>(string separator, T[] collection)
        {
            return Join<T>(separator, collection, DefaultConversion);
        }

        public static string Join<T>(string separator, T[] collection, Converter<T, string> conversion)
        {
            #region Sanity Checks

            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (conversion == null)
            {
                throw new ArgumentNullException("conversion");
            }

            #endregion

            // string.Join treats a null separator and null converted strings as empty.
            return string.Join(separator, ConvertAll(collection, conversion));
        }

        private static string DefaultConversion<T>(T t)
        {
            // A null item makes this default conversion throw a NullReferenceException; pass a
            // converter to handle nulls.
            return t.ToString();
        }

        public static TOutArray[] ConvertAll<TInArray, TOutArray>(TInArray[] array, Converter<TInArray, TOutArray> converter)
        {
            #region Sanity Checks

            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            
            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }

            #endregion

            // The output keeps the input's length and order, so an empty array yields an empty
            // array and Join returns an empty string.
            TOutArray[] outArray = new TOutArray[array.Length];
            for (int index = 0; index < array.Length; index++)
            {
                outArray[index] = converter(array[index]);
            }

            return outArray;
        }
    }
}
