/*
 * Maps the name and value pairs of a SOAP request onto a method's declared parameters.
 * DisectParameters groups the values by name, keeping the order in which repeated names arrive.
 * ConvertToParameterArray flattens the groups into parallel name and value arrays, giving
 * array-typed parameters all their values and other parameters only the first. The array types are
 * looked up through WrapClassType by declared name. OrganizeParameters then reorders the result
 * into declared order. The result has one slot per declared parameter: a declared name that was
 * not sent stays null, and a sent name that is not declared is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace ZalmeMex.WebSrv.SoapModule
{
    public class ParameterOrganizer
    {
        public static SoapDetails.RequestedParam DisectParameters(String[] names, object[] args, String[] actualParameterNames, ClassExtractor.ClassType[] ct)
        {
            Hashtable parameters = new Hashtable();
            int i;

            // When the name and value counts differ, nothing is grouped, and every declared slot
            // of the result ends up null.
            if (names.Length == args.Length)
            {
                for (i = 0; i < names.Length; i++)
                {
                    if (parameters.ContainsKey(names[i]))
                    {
                        ArrayList temp = (ArrayList)parameters[names[i]];
                        temp.Insert(temp.Count, args[i]);
                    }
                    else
                    {
                        ArrayList paramArrList = new ArrayList();
                        paramArrList.Insert(0, args[i]);
                        parameters.Add(names[i], paramArrList);
                    }
                }
            }

            SoapDetails.RequestedParam paramList = ConvertToParameterArray(parameters, WrapClassType(actualParameterNames, ct));

            OrganizeParameters(actualParameterNames, ref paramList);

            return paramList;
        }

        public static Hashtable WrapClassType(String[] actualParameterNames, ClassExtractor.ClassType[] ct)
        {
            Hashtable ht = new Hashtable();
            for (int i = 0; i < actualParameterNames.Length; i++)
            {
                // Declared names must be unique, because Hashtable.Add throws on a duplicate key.
                // ct must also have at least as many entries as actualParameterNames.
                ht.Add(actualParameterNames[i], ct[i]);
            }

            return ht;
        }

        private static SoapDetails.RequestedParam ConvertToParameterArray(Hashtable paramNames, Hashtable classTypesCol)
        {
            IDictionaryEnumerator enumerator = paramNames.GetEnumerator();

            SoapDetails.RequestedParam paramList = new SoapDetails.RequestedParam();

            paramList.paramName = new String[paramNames.Count];
            paramList.paramValue = new Object[paramNames.Count];

            int i = 0;
            // Hashtable enumeration order is unspecified, which is why OrganizeParameters reorders
            // the arrays afterwards.
            while (enumerator.MoveNext())
            {
                paramList.paramName[i] = (String)enumerator.Key;

                // The grouped values are copied into a String array, so each value must be a
                // string for the copy to succeed.
                String[] paramValues = new String[((ArrayList)enumerator.Value).Count];

                ((ArrayList)enumerator.Value).CopyTo(paramValues, 0);

                // A requested name missing from actualParameterNames yields null here and is
                // treated as non-array. A non-array parameter keeps only its first value: "a","b"
                // gives "a".
                if (classTypesCol[paramList.paramName[i]] is ClassExtractor.ClassType && ((ClassExtractor.ClassType)classTypesCol[paramList.paramName[i]]).Equals(ClassExtractor.ClassType.Array) == true)
                {
                    paramList.paramValue[i] = paramValues;
                }
                else
                {
                    paramList.paramValue[i] = paramValues[0];
                }

                i++;
            }

            return paramList;
        }

        private static void OrganizeParameters(String[] actualParameterNames, ref SoapDetails.RequestedParam requestedParameters)
        {
            String[] paramNames = new String[actualParameterNames.Length];
            Object[] paramValues = new Object[actualParameterNames.Length];

            // Declared ["a","b"] with requested ["b","x"] gives names [null,"b"] and the values
            // reordered to match, so "x" is dropped. Only the first matching name is taken.
            for (int i = 0; i < actualParameterNames.Length; i++)
            {
                for (int j = 0; j < requestedParameters.paramName.Length; j++)
                {
                    if (actualParameterNames[i] == requestedParameters.paramName[j])
                    {
                        paramNames[i] = requestedParameters.paramName[j];
                        paramValues[i] = requestedParameters.paramValue[j];
                        break;
                    }
                }
            }

            requestedParameters.paramName = paramNames;
            requestedParameters.paramValue = paramValues;
        }
    }
}
