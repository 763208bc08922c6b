/*
 * Uses reflection to list the public instance methods declared directly on an object's type that
 * carry WebMethodAttribute, turning each into a MethodRep with its name, message name, return
 * type, and argument names and types. The constructor runs RetrieveMethods once. GetWebMethods
 * then returns those entries, and ComplexTypesCol maps each return or parameter type name to its
 * Type. Array types are named ArrayOf plus the element name.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.Services;


namespace ZalmeMex.WebSrv.SoapModule
{
	public class ClassExtractor
	{
		public enum ClassType {Normal, Array}

		public struct MethodRep
		{
			public string Name;
			public string MessageName;
			public string ReturnType;
			public string[] ArgNames;
			public string[] ArgTypes;
			public ClassType[] ArgActualType;
			public MethodInfo MethodObject;
			public ClassType AClassType;
			public string ActualClassType;
		}
		
		/// <summary>
		/// Holds boxed MethodRep values in the order they were found.
		/// </summary>
		private readonly System.Collections.ArrayList _availWebMethod;
		/// <summary>
		/// Keyed by the type name written to MethodRep, so the first Type seen for a name is kept
		/// and later ones with that name are ignored.
		/// </summary>
		private readonly System.Collections.Hashtable _complexTypesCol;
		private readonly object _anObject;

		public ClassExtractor(object anObject)
		{
            _anObject = anObject;
			_complexTypesCol = new Hashtable();
			_availWebMethod = new ArrayList();
			// RetrieveMethods does not clear the list, so calling it again appends each web method
			// a second time.
			RetrieveMethods();
		}

		public string WebServiceName
		{
			get
			{
				return _anObject.GetType().Name;
			}
		}

		public Hashtable ComplexTypesCol
		{
			get
			{
				return _complexTypesCol;
			}
		}
		
		public MethodRep[] GetWebMethods()
		{
			var retMrep = new MethodRep[_availWebMethod.Count];
		    // MethodRep is a struct, so the array holds copies, and changing them does not alter
		    // the stored list.
		    _availWebMethod.CopyTo(retMrep, 0);
			return retMrep;
		}

		public void RetrieveMethods()
		{
			// DeclaredOnly leaves out inherited methods, so web methods on a base class are not
			// listed.
			MethodInfo[] tempMis = _anObject.GetType().GetMethods(
				BindingFlags.DeclaredOnly|BindingFlags.Instance|BindingFlags.Public);
			foreach (MethodInfo tempMi in tempMis)
			{
					object[] customAttr = retrieveCustomAttributes(tempMi);
                    if (customAttr.Length > 0)
                    {
                        for (int j = 0; j < customAttr.Length; j++)
                        {
						    // GetCustomAttributes also returns derived attribute types; this
						    // full-name check keeps only WebMethodAttribute itself, and the break
						    // below gives one entry per method.
						    if (customAttr[j].GetType().FullName.Equals(
							    "System.Web.Services.WebMethodAttribute"))
						    {
							    string tempReturnType = "";
							    MethodRep temp = new MethodRep();
							    temp.MethodObject = tempMi;
							    temp.Name = tempMi.Name;
							    if (tempMi.ReturnType.IsArray)
							    {
								    //Handle Array Type
								    temp.AClassType = ClassType.Array;
                                    int anIndex = tempMi.ReturnType.Name.IndexOf("[");
							        // Cuts the name at the first bracket: for "Int32[]" the
							        // bracket is at 5, so 7 - (7 - 5) = 5 characters remain,
							        // "Int32", and the name becomes ArrayOfInt32.
							        if (anIndex > 0)
                                        temp.ActualClassType = tempMi.ReturnType.Name.Substring(
                                            0, tempMi.ReturnType.Name.Length - (tempMi.ReturnType.Name.Length - anIndex));
								    tempReturnType = "ArrayOf" + temp.ActualClassType;
							    }
							    else
							    {
								    tempReturnType = tempMi.ReturnType.Name;
								    temp.AClassType = ClassType.Normal;
							    }
							    temp.ReturnType = tempReturnType;
							    AddComplexTypesCol(tempReturnType, tempMi.ReturnType);
							    // e.g. MonitoringWs.HelloWorld yields MessageName "HelloWorld" and
							    // ReturnType "String".
							    temp.MessageName = ((WebMethodAttribute) customAttr[j]).MessageName;
							    RetrieveMethodParameters(tempMi, ref temp);
							    _availWebMethod.Add(temp);
							    break;
						    }
                        }
					}
			}
		}

		private void AddComplexTypesCol(string key, object aType)
		{
			if (!_complexTypesCol.ContainsKey(key))
			{
				_complexTypesCol.Add(key, aType);
			}
		}

		private object[] retrieveCustomAttributes(MethodInfo tempMi)
		{
			Type srcCustAttr = (new WebMethodAttribute()).GetType();
			return tempMi.GetCustomAttributes(srcCustAttr,false);
		}

		private void RetrieveMethodParameters(MethodInfo tempMi, ref MethodRep tempMrep)
		{
			ParameterInfo[] tempPis = tempMi.GetParameters();
			tempMrep.ArgNames = new string[tempPis.Length];
			tempMrep.ArgTypes = new string[tempPis.Length];
			tempMrep.ArgActualType = new ClassType[tempPis.Length];
			for (int i=0; i<tempPis.Length;i++)
			{
				string tempParType = "";
				if (tempPis[i].ParameterType.IsArray)
				{
					tempMrep.ArgActualType[i] = ClassType.Array; 
                    int anIndex = tempPis[i].ParameterType.Name.IndexOf("[");
					// ActualClassType is a single field per method, so an array parameter replaces
					// any element name taken from an array return type, and the last array
					// parameter's name is the one kept.
					if (anIndex > 0)
                        tempMrep.ActualClassType = tempPis[i].ParameterType.Name.Substring(0, tempPis[i].ParameterType.Name.Length - (tempPis[i].ParameterType.Name.Length - anIndex));
					tempParType = "ArrayOf" + tempMrep.ActualClassType;
				}
				else
				{
					tempMrep.ArgActualType[i] = ClassType.Normal; 
					tempParType = tempPis[i].ParameterType.Name;
				}
				tempMrep.ArgTypes[i] = tempParType;
				tempMrep.ArgNames[i] = tempPis[i].Name;
				AddComplexTypesCol(tempParType, tempPis[i].ParameterType);
			}
		}
	}
}
