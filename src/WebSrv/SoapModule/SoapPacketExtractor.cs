/*
 * Turns a SOAP message into a method name plus parallel arrays of parameter names and values,
 * using SoapParser to parse the text and find the body.
 */
namespace ZalmeMex.WebSrv.SoapModule
{
    /// <summary>
    /// Extracts the method name and parameters from a SOAP message.
    /// </summary>
    public class SoapPacketExtractor
	{
		SoapParser sp;
		struct MethodAndParameterContent 
		{
			public string methodName;
			public string[] parameterName;
			public string[] parameterValue;
		};
	
		public SoapPacketExtractor()
		{
			sp = new SoapParser();
		}

		public bool ProcessSoapPacket(string soapMessage, out string method, out string[] parameterNames, out string[] parameterValues)
		{
			SoapElement sReq = new SoapElement();
			sp.parseMessage(soapMessage, ref sReq);
			sReq = sp.GetPacketBody(sReq, sReq.NamespaceName);


			// If no body is found, all three outputs are null; the method returns true either way.
			MethodAndParameterContent methodParam = sReq == null ? new MethodAndParameterContent() : ExtractWebServiceDetails(sReq);
			method = methodParam.methodName;
			parameterNames = methodParam.parameterName;
			parameterValues = methodParam.parameterValue;
			return true;
		}

		private MethodAndParameterContent ExtractWebServiceDetails(SoapElement se)
		{
			SoapElement[] seChild = se.GetAllChildElement();
			MethodAndParameterContent mpc = new MethodAndParameterContent();
			for(int k=0;k<seChild.Length;k++)
			{
				SoapElement[] temp;
				string operationName = seChild[k].AccessorName;
				temp = seChild[k].GetAllChildElement();
				string[] paramName = new string[temp.Length];
				string[] paramValue = new string[temp.Length];
				for(int i=0;i<temp.Length;i++)
				{
					paramName[i] = temp[i].AccessorName;
					paramValue[i] = temp[i].ElementValue;
				}
				// Each child of the body overwrites the result, so with several children the last
				// one wins, and with none every field stays null. The chosen child's own children
				// become the parameter name and value pairs.
				mpc.methodName = operationName;
				mpc.parameterName = paramName;
				mpc.parameterValue = paramValue;
			}
			return mpc;

		}
	}
}
