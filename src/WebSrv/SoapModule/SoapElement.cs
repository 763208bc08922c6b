/*
 * A node in a SOAP element tree: an accessor name, a namespace, a text value, child elements and
 * attributes, each kept in an ArrayList. Lookups scan in insertion order and return the first item
 * whose name matches. If a namespace is given, it must match too; an empty namespace accepts any.
 * The GetAll methods return new arrays that share the same child and attribute objects.
 */
using System;
using System.Web.Services.Protocols;
using System.Collections;

namespace ZalmeMex.WebSrv.SoapModule
{
    public class SoapElement
    {
        /// <summary>
        /// Only AddChildElement fills this list, so every item is a SoapElement and the casts in
        /// GetChildElement hold.
        /// </summary>
        ArrayList childElementCol;
        /// <summary>
        /// Replaced as a whole by SetAttribute, not added to item by item.
        /// </summary>
        ArrayList attributeCol;

        string accessorName;
        public string AccessorName
        {
            set { accessorName = value; }
            get { return accessorName; }
        }
        string namespaceName;
        public string NamespaceName
        {
            set { namespaceName = value; }
            get { return namespaceName; }
        }
        string mElementValue;
        public string ElementValue
        {
            set { mElementValue = value; }
            get { return mElementValue; }
        }

        public SoapElement()
        {
            childElementCol = new ArrayList();
            attributeCol = new ArrayList();
            accessorName = "";
            namespaceName = "";
            ElementValue = "";
        }

        public SoapElement(string accessorName, string namespaceName, string elementValue)
        {
            childElementCol = new ArrayList();
            attributeCol = new ArrayList();
            this.accessorName = accessorName;
            this.namespaceName = namespaceName;
            ElementValue = elementValue;
        }
        
        public void AddChildElement(SoapElement childElement)
        {
            childElementCol.Add(childElement);
        }

        /// <summary>
        /// With an empty namespace, the first child with this name matches whatever its namespace.
        /// </summary>
        public SoapElement GetChildElement(String elementName)
        {
            return GetChildElement("", elementName);
        }

        /// <summary>
        /// Changing the returned array leaves the child list as it was.
        /// </summary>
        public SoapElement[] GetAllChildElement()
        {
            SoapElement[] allSoapElement = new SoapElement[childElementCol.Count];
            childElementCol.CopyTo(allSoapElement,0);
            return allSoapElement;
        }

        /// <summary>
        /// A null namespaceVal is not "", so only children whose namespaceName is null match it.
        /// </summary>
        public SoapElement GetChildElement(String namespaceVal, String elementName)
        {
            IEnumerator ienum = childElementCol.GetEnumerator();
            while (ienum.MoveNext())
            {
                if (elementName == ((SoapElement)ienum.Current).accessorName)
                {
                    if (namespaceVal != "")
                    {
                        if (namespaceVal == ((SoapElement)ienum.Current).namespaceName)
                        {
                            return ((SoapElement)ienum.Current);
                        }
                    }
                    else
                    {
                        if (namespaceVal == "")
                        {
                            return ((SoapElement)ienum.Current);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps the caller's own list, so later changes made by the caller show up here. Every
        /// item must be a SoapAttribute, or the casts and the copy in the lookups throw.
        /// </summary>
        public void SetAttribute(ArrayList attributeCol)
        {
            this.attributeCol = attributeCol;
        }

        public SoapAttribute GetAttribute(String attributeName)
        {
            return GetAttribute("", attributeName);
        }

        /// <summary>
        /// Throws if an item of the list set by SetAttribute is not a SoapAttribute.
        /// </summary>
        public SoapAttribute[] GetAllAttribute()
        {
            SoapAttribute[] allSoapAttribute = new SoapAttribute[attributeCol.Count];
            attributeCol.CopyTo(allSoapAttribute,0);
            return allSoapAttribute;
        }

        /// <summary>
        /// Uses the same matching rules as GetChildElement, applied to the attribute list.
        /// </summary>
        public SoapAttribute GetAttribute(String namespaceVal, String attributeName)
        {
            IEnumerator ienum = attributeCol.GetEnumerator();
            while (ienum.MoveNext())
            {
                if (attributeName == ((SoapAttribute)ienum.Current).accessorName)
                {
                    if (namespaceVal != "")
                    {
                        if (namespaceVal == ((SoapAttribute)ienum.Current).namespaceName)
                        {
                            return ((SoapAttribute)ienum.Current);
                        }
                    }
                    else
                    {
                        if (namespaceVal == "")
                        {
                            return ((SoapAttribute)ienum.Current);
                        }
                    }
                }
            }
            return null;
        }
    }

}
