/*
 * Treats a list of attributes as a set keyed by attribute type. Setting a type first removes any
 * attribute of that type, then appends the new one at the end.
 */
namespace ZalmeMex.CustLibs.Radius
{
    using System.Collections.Generic;

    public static class RadiusListExtension
    {
        public static void SetAttribute(this List<RadiusAttribute> pAttributeList, Enum.AttributeTypes type, string value)
        {
            if (pAttributeList.AttributeExists(type) != -1)
            {
                pAttributeList.RemoveAttribute(type);
            }
            var attr = new RadiusAttribute(type, value);
            // Index 0 marks a failed build, such as an unparsable IP address, so the attribute is
            // left out.
            if (attr.Index != 0)
            {
                pAttributeList.Add(attr);
            }
        }

        public static void SetAttribute(this List<RadiusAttribute> pAttributeList, Enum.AttributeTypes type, byte[] value)
        {
            if (pAttributeList.AttributeExists(type) != -1)
            {
                pAttributeList.RemoveAttribute(type);
            }
            var attr = new RadiusAttribute(type, value);
            // No such check here: the byte[] build always sets Index.
            pAttributeList.Add(attr);
        }

        public static bool RemoveAttribute(this List<RadiusAttribute> pAttributeList, Enum.AttributeTypes type)
        {
            var returnBool = false;

            var index = pAttributeList.AttributeExists(type);
            if (index != -1)
            {
                pAttributeList.RemoveAt(index);
                returnBool = true;
            }

            return returnBool;
        }

        public static int AttributeExists(this List<RadiusAttribute> pAttributeList, Enum.AttributeTypes type)
        {
            var index = -1;
            // Linear scan that stops at the first match; returns -1 when no attribute has this
            // type.
            for (var i = 0; i != pAttributeList.Count && index == -1; i++)
            {
                if (pAttributeList[i].Index == type)
                {
                    index = i;
                }
            }

            return index;
        }
    }
}
