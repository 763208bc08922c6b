/*
 * Handles one web-service request. Helpers read the method name and query parameters from the URL,
 * or cut the SOAP envelope out of a POST body. RequestDetails then either builds the WSDL or
 * invokes the matching web method by reflection, storing the reply in ResponseString.
 * GetMethodClassFromStream must run before GetParametersFromStream and RequestDetails, because it
 * sets the isWSDL flag that both read. The target object is a static field, so all instances share
 * the MonitoringWs created by the latest constructor call.
 */
using System;

namespace ZalmeMex.WebSrv.SoapModule
{
    public class SoapDetails
	{
		string respString;
		bool isWSDL;
		bool isSoapPacket;

		public static object WebServiceClassObject; 

		public struct RequestedParam 
		{
			public string[] paramName;
			public object[] paramValue;
			public ClassExtractor.ClassType[] paramClassType;
		}

		public SoapDetails()
		{
			respString = "";
			isWSDL = false;
			isSoapPacket = false;
			MonitoringWs result = new MonitoringWs();
			// Replaces the shared static object on every construction.
			WebServiceClassObject = result;
		}

		public bool IsSoapPacket
		{
			set
			{
				isSoapPacket = value;
			}
			get
			{
				return isSoapPacket;
			}
		}
		public bool IsWSDL
		{
			get
			{
				return isWSDL;
			}
			set
			{
				isWSDL = value;
			}
		}
		public string ResponseString
		{
			get
			{
				return respString;
			}
		}

		/// <summary>
		/// Joins directory and file with a backslash: UrlDir "svc" and UrlFile "Mon.asmx" give
		/// "svc\Mon.asmx". An empty UrlDir gives the file name alone.
		/// </summary>
		public string GetWebServicesFileLocation(HttpProcessorWebRequest HttpReq)
		{
			    string aspxFile = "";

			if(HttpReq.MyRequest.UrlDir != "")
			{
				aspxFile = aspxFile + HttpReq.MyRequest.UrlDir + "\\";
			}
			aspxFile = aspxFile + HttpReq.MyRequest.UrlFile;

			return aspxFile;
		}

		public string DissectPost(string sentRequest)
		{
			// Text that does not contain "<soap" yields an empty string.
			int index = sentRequest.IndexOf("<soap");

			// An index of 0, meaning the text starts with "<soap", returns the whole text.
			if (index >= 0)
			{
				String result = sentRequest.Substring (index);

				return (result);
			}
			return ("");
		}

		public void RequestSoapDetails(string methodName, string[] paramNames, string[] paramValues, string localAsmx, HttpProcessorWebRequest HttpReq)
		{
			RequestedParam reqParam;
			// Only names and values are set here; paramClassType stays null.
			reqParam = new RequestedParam ();
			reqParam.paramName = paramNames;
			reqParam.paramValue = paramValues;
			
			RequestDetails(ref reqParam, HttpReq, methodName);
		}

		public void RequestDetails(ref SoapDetails.RequestedParam requestedParameters, HttpProcessorWebRequest HttpReq, string methodName)
		{
			string resultClass = "CompasWebServices.MonitoringWS";
			ClassDetails classReturn = new ClassDetails(resultClass);

			object resultObject = WebServiceClassObject;

			ClassExtractor ex = new ClassExtractor(resultObject);
			RequestListener.AppendLog("METHOD NAME : " + methodName);
			if (isWSDL)
			{
				// The flag is cleared, so a later call on this instance invokes a method unless
				// the flag is set again.
				isWSDL = false;
				respString = GetWSDL(resultObject, HttpReq);
			}
			else
			{
				// If no web method matches, RetrieveMethod returns null and the Invoke call throws
				// NullReferenceException.
				object resultReturn = InvokeSoapRequest(resultObject, ex, ref requestedParameters, methodName);
				if(isSoapPacket == true)
				{
					respString = SoapResponse.GenerateSoapWebServiceResponse(resultReturn, methodName);
				}
				else
				{
					respString = SoapResponse.GenerateHttpWebServiceResponse(resultReturn);
				}
			}
		}

		private object InvokeSoapRequest(object resultObject, ClassExtractor extractedClass, ref RequestedParam clientParameters, string methodName)
		{
			object[] parameters;
			System.Reflection.MethodInfo method = RetrieveMethod(resultObject, extractedClass, clientParameters, out parameters, methodName);
			return method.Invoke(resultObject, parameters);
		}

		private System.Reflection.MethodInfo RetrieveMethod(object anObject, ClassExtractor extractedClass, RequestedParam clientParameters, out object[] parameters, string methodName)
		{
			ClassExtractor.MethodRep[] webMethodReps = extractedClass.GetWebMethods();
			parameters = new object[0];
			foreach (ClassExtractor.MethodRep mr in webMethodReps)
			{
				// A web method with a message name matches only by that name. Its plain method
				// name counts only when the message name is blank, and the first match in the list
				// wins.
				if ((mr.MessageName.Trim() == "" && mr.Name == methodName) || mr.MessageName == methodName) //Check the message name first.
				{
					// clientParameters is a copy here, so the reordered parameters reach the
					// caller only through the converted parameters array, not through its ref
					// struct.
					clientParameters = ParameterOrganizer.DisectParameters(clientParameters.paramName, clientParameters.paramValue, mr.ArgNames, mr.ArgActualType);
					parameters = Translator.ConvertType(mr.ArgTypes, mr.ArgActualType, clientParameters.paramValue);
					return mr.MethodObject;
				}
			}
			return null;
		}

		public string GetMethodClassFromStream(HttpProcessorWebRequest HttpReq)
		{
			string requestedUrl = HttpReq.MyRequest.UrlAbsoluteUri;

			int atIndex = requestedUrl.IndexOf("?");
			if (atIndex == -1) atIndex = requestedUrl.Length;

			// The name is the last path segment before "?", so ".../svc/GetStatus?x=1" gives
			// "GetStatus". When that segment holds a dot, as in ".../Mon.asmx?WSDL", the result is
			// "WSDL".
			int startTrans = requestedUrl.LastIndexOf("/") + 1;
			int lengthWanted = requestedUrl.Substring(0, atIndex).LastIndexOf(".");

			string result = "";
			if (startTrans < lengthWanted)
			{
				if (atIndex > requestedUrl.Length)
					result = requestedUrl.Substring(atIndex + 1);
				else
					result = "WSDL";
			}
			else
			{
				result = requestedUrl.Substring(startTrans, atIndex - startTrans).Trim();
			}

			// The comparison ignores case, so "wsdl" also sets the flag.
			if (result.ToUpper() == "WSDL")
				isWSDL = true;
			else
				isWSDL = false;

			return result;
		}


		public RequestedParam GetParametersFromStream(HttpProcessorWebRequest HttpReq)
		{
			string requestedUrl = HttpReq.MyRequest.UrlAbsoluteUri;
			// With no "?", IndexOf gives -1, so startTrans is 0 and there is no parameter.
			int startTrans = requestedUrl.IndexOf("?") + 1;
			String parameters = startTrans == 0 ? "" : requestedUrl.Substring(startTrans);

			RequestedParam returnedParam;
			returnedParam = new RequestedParam();

			if (parameters != "")
			{
				string[] separatedParams = parameters.Split(new char[] { '&' });

				returnedParam.paramName = new string[separatedParams.Length];
				returnedParam.paramValue = new string[separatedParams.Length];
				for (int s = 0; s < separatedParams.Length; s++)
				{
					// A piece with no "=" (the empty one after a trailing "&" too) or starting with
					// "=" is taken whole as a name with an empty value, as the POST form data takes
					// a piece with no "=". The arrays keep the length of the split.
					if (separatedParams[s].IndexOf("=") > 0)
					{
						if (!isWSDL)
						{
							// The name is the text before the first "=" and the value is
							// everything after it, so "a=b=c" gives name "a" and value "b=c".
							// While isWSDL is set, these slots stay null.
							returnedParam.paramName[s] = separatedParams[s].Substring(0, separatedParams[s].Length - (separatedParams[s].Length - separatedParams[s].IndexOf("=")));
							returnedParam.paramValue[s] = separatedParams[s].Substring(separatedParams[s].IndexOf("=") + 1);
						}
					}
					else
					{
						returnedParam.paramName[s] = separatedParams[s];
						returnedParam.paramValue[s] = "";
					}
				}
			}
			else
			{
				returnedParam.paramName = new string[0];
				returnedParam.paramValue = new string[0];
			}
			return returnedParam;
		}

		/// <summary>
		/// Generate WSDL file 
		/// </summary>
		/// <param name="anObject">MyWebService class</param>
		/// <param name="HttpReq">HTTP Server running object</param>
		/// <returns>string of WSDL file</returns>
		private string GetWSDL(object anObject, HttpProcessorWebRequest HttpReq)
		{
			WSDLGenerator wd = new WSDLGenerator(anObject, HttpReq);
			return wd.PrepareData();
		}
	}
}
