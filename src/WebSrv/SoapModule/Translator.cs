/*
 * Converts incoming parameter values, given as strings or arrays, into typed .NET values chosen by
 * a type name. ConvertType walks the parameters by index, sending array-kind ones to the array
 * overload of ConvertValue and the rest, as strings, to the scalar overload. The array overload
 * picks a typed output array and fills it by running each element's string form through the scalar
 * overload. Type names are matched case-insensitively.
 */
using System;
using System.Collections;

namespace ZalmeMex.WebSrv.SoapModule
{
    public class Translator
    {
        /// <summary>
        /// Converts the type.
        /// </summary>
        /// <param name="paramType">Type of param.</param>
        /// <param name="actualTypes">The actual types.</param>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public static object[] ConvertType(string[] paramType, ClassExtractor.ClassType[] actualTypes, object[] values)
        {
            // The three arrays are parallel by index; any length difference yields an empty array
            // rather than a partial list.
            if (paramType.Length == values.Length && paramType.Length == actualTypes.Length)
            {
                object[] parameters = new object[values.Length];
                for (int i = 0; i < paramType.Length; i++)
                {
                    if (actualTypes[i] == ClassExtractor.ClassType.Array)
                    {
                        // The element type name is whatever follows "ArrayOf"; for
                        // "ArrayOfDouble", IndexOf gives 0, so the text starts at 7 and runs 13 -
                        // 7 = 6 characters, giving "Double", which the array overload lowercases
                        // and matches to double[].
                        parameters[i] = ConvertValue(
                            paramType[i].Substring(paramType[i].IndexOf("ArrayOf") + 7,
                                                    paramType[i].Length - (paramType[i].IndexOf("ArrayOf") + 7)),
                            values[i]);
                    }
                    else
                    {
                        parameters[i] = ConvertValue(paramType[i], values[i].ToString());
                    }

                }
                return parameters;
            }
            return new object[0];
        }
        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="paramType">Type of param.</param>
        /// <param name="aValue">A value.</param>
        /// <returns></returns>
        public static Array ConvertValue(string paramType, object aValue)
        {
            // A value that is not an array gives null.
            if (aValue.GetType().IsArray)
            {
                Array inArray = (Array)aValue;

                Array outArray;

                if (paramType.ToLower() == "string")
                {
                    outArray = new string[inArray.Length];
                }
                else if (paramType.ToLower() == "double")
                {
                    outArray = new double[inArray.Length];
                }
                else if (paramType.ToLower() == "long")
                {
                    outArray = new long[inArray.Length];
                }
                else if (paramType.ToLower() == "int32" || paramType.ToLower() == "int16" || paramType.ToLower() == "int")
                {
                    outArray = new int[inArray.Length];
                }
                else
                {
                    // Unrecognised element types keep the input array itself, so its slots are
                    // overwritten with the converted values.
                    outArray = inArray;
                }

                IEnumerator enu = inArray.GetEnumerator();
                int i = 0;
                while (enu.MoveNext())
                {
                    // The argument is a string, so this calls the scalar overload, not this method
                    // again.
                    outArray.SetValue(ConvertValue(paramType, enu.Current.ToString()), i);
                    i++;
                }
                return outArray;
            }
            return null;
        }
        /// <summary>
        /// Converts the type.
        /// </summary>
        /// <param name="paramType">Type of the param.</param>
        /// <param name="aValue">A value.</param>
        /// <returns></returns>
        public static object ConvertValue(string paramType, string aValue)
        {
            object toReturn = aValue;
            // "int16" is parsed into a 32-bit int, the same as "int32" and "int".
            if (paramType.ToLower() == "int32" || paramType.ToLower() == "int16" || paramType.ToLower() == "int")
            {
                toReturn = int.Parse(aValue);
            }
            else if (paramType.ToLower() == "long")
            {
                toReturn = long.Parse(aValue);
            }
            else if (paramType.ToLower() == "float")
            {
                toReturn = float.Parse(aValue);
            }
            else if (paramType.ToLower() == "double")
            {
                toReturn = double.Parse(aValue);
            }

            // Unrecognised type names return the original string unchanged; a Parse failure throws
            // to the caller.
            return toReturn;
        }
    }
}
