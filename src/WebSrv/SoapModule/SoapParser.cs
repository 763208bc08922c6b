/*
 * A hand-written parser that turns SOAP XML text into a SoapElement tree. parseMessage resets the
 * root flag, decodes from position 0, then checks that the root is an Envelope declaring the SOAP
 * envelope namespace. DecodeMessage walks the tags by index and recurses per child.
 * ExtractBeginTag reads a tag's name, attributes and text, ExtractAttributes splits the attribute
 * text, and SplitNSFromMessage separates a prefix from a name. isRootElement is state kept between
 * calls, and each parseMessage call resets it. GetPacketBody then fetches the Body child by
 * prefix.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace ZalmeMex.WebSrv.SoapModule
{
	public class SoapParser
	{
		/// <summary>
		/// tagAttributeString holds the whole text between '&lt;' and '&gt;', name included, for
		/// example "soap:Body xmlns:a='x'".
		/// </summary>
		public struct BeginTag
		{
			public string tagValue;

			public string tagNS;

			public string tagAccessor;

			public string tagAttributeString;
		}

		private const string EnvelopeTag = "Envelope";

		private const string BodyTag = "Body";

		/// <summary>
		/// Stays true until the first start tag has filled the caller's element.
		/// </summary>
		private bool isRootElement;

		public SoapParser()
		{
			isRootElement = true;
		}

		public bool parseMessage(string soapMessage, ref SoapElement aSoapElement)
		{
			int wCurrentPos = 0;
			bool wRetVal = false;
			string wNamespace = "";
			isRootElement = true;
			// The returned value comes only from ValidateVersion; DecodeMessage's result is
			// replaced.
			wRetVal = DecodeMessage(soapMessage, ref wCurrentPos, ref aSoapElement);
			wRetVal = ValidateVersion(ref aSoapElement, out wNamespace);
			return wRetVal;
		}

		private bool ValidateVersion(ref SoapElement aSoapElement, out string contentNamespace)
		{
			contentNamespace = "";
			if (aSoapElement.AccessorName == "Envelope")
			{
				Hashtable htbl = GetNamespaceDeclaration(ref aSoapElement);
				IDictionaryEnumerator enumerator = htbl.GetEnumerator();
				while (enumerator.MoveNext())
				{
					if (enumerator.Value.ToString() == "http://schemas.xmlsoap.org/soap/envelope/")
					{
						contentNamespace = enumerator.Key.ToString();
						return true;
					}
				}
			}
			return false;
		}

		public SoapElement GetPacketBody(SoapElement aSoapElement, string contentNamespace)
		{
			try
			{
				// Any exception from the lookup becomes a null result.
				return aSoapElement.GetChildElement(contentNamespace, "Body");
			}
			catch (Exception)
			{
			}
			return null;
		}

		public Hashtable GetNamespaceDeclaration(ref SoapElement aSoapElement)
		{
			Hashtable htbl = new Hashtable();
			SoapAttribute[] aelist = aSoapElement.GetAllAttribute();
			SoapAttribute[] array = aelist;
			foreach (SoapAttribute item in array)
			{
				// Hashtable.Add throws on a duplicate key, so two attributes with the same local
				// name under different prefixes make this throw.
				htbl.Add(item.accessorName, item.elementValue);
			}
			return htbl;
		}

		private bool DecodeMessage(string soapMessage, ref int currentPos, ref SoapElement aSoapElement)
		{
			// Newlines become spaces so the single-space attribute split works across lines. Each
			// character is replaced by one character, so positions stay valid in the recursive
			// calls.
			soapMessage = soapMessage.Replace("\n", " ");
			soapMessage = soapMessage.Replace("\r", " ");
			bool wIsEndTag = false;
			bool wIsEmptyTag = false;
			bool wRetVal;
			while (currentPos < soapMessage.Length && currentPos >= 0)
			{
				int wtagAt = soapMessage.IndexOf("<", currentPos);
				// Declarations, comments and CDATA are skipped. "<?" and "<!" jump to ">", "<!--"
				// jumps to "-->", and "<![CDATA[" jumps to "]]>", so CDATA text is dropped. An
				// unterminated one jumps to the end of the text.
				if (wtagAt >= 0 && wtagAt + 1 < soapMessage.Length && (soapMessage[wtagAt + 1] == '?' || soapMessage[wtagAt + 1] == '!'))
				{
					string wSkipTo = soapMessage.IndexOf("<!--", wtagAt) == wtagAt ? "-->" : soapMessage.IndexOf("<![CDATA[", wtagAt) == wtagAt ? "]]>" : ">";
					int wSkipAt = soapMessage.IndexOf(wSkipTo, wtagAt);
					currentPos = wSkipAt < 0 ? soapMessage.Length : wSkipAt + wSkipTo.Length;
					continue;
				}
				if (wtagAt >= 0)
				{
					currentPos = wtagAt + 1;
					BeginTag wBeginTag;
					if (ExtractBeginTag(soapMessage, ref currentPos, ref wIsEndTag, ref wIsEmptyTag, out wBeginTag))
					{
						// The first start tag fills the caller's element, and the recursion then
						// decodes its children into it.
						if (isRootElement)
						{
							isRootElement = false;
							aSoapElement.AccessorName = wBeginTag.tagAccessor;
							aSoapElement.NamespaceName = wBeginTag.tagNS;
							aSoapElement.ElementValue = wBeginTag.tagValue;
							ExtractAttributes(ref aSoapElement, wBeginTag.tagAttributeString);
							wRetVal = DecodeMessage(soapMessage, ref currentPos, ref aSoapElement);
							continue;
						}
						// The child is attached before its contents are decoded. Self-closing tags
						// such as "<a/>" are not recursed into.
						SoapElement wChildElement = new SoapElement(wBeginTag.tagAccessor, wBeginTag.tagNS, wBeginTag.tagValue);
						ExtractAttributes(ref wChildElement, wBeginTag.tagAttributeString);
						aSoapElement.AddChildElement(wChildElement);
						if (!wIsEmptyTag)
						{
							wRetVal = DecodeMessage(soapMessage, ref currentPos, ref wChildElement);
						}
					}
					else
					{
						// Both branches leave the loop, so any end tag or failed tag closes the
						// current level whatever its name.
						if (!wIsEndTag || !(wBeginTag.tagAccessor == aSoapElement.AccessorName) || !(wBeginTag.tagNS == aSoapElement.NamespaceName))
						{
							break;
						}
						break;
					}
				}
				else
				{
					wRetVal = false;
					// No further '<' sets currentPos to -1, which ends the loop.
					currentPos = wtagAt;
				}
			}
			return true;
		}

		public void ExtractAttributes(ref SoapElement aSoapElement, string beginTag)
		{
			ArrayList wAttribArray = new ArrayList();
			// Splits on single spaces. For example, xmlns:soap="uri" gives namespaceName "xmlns",
			// accessorName "soap" and value "uri". A quoted value containing a space keeps only
			// its part before the space.
			string[] wStrList = beginTag.Split(' ');
			for (int i = 0; i < wStrList.Length; i++)
			{
				int weqAt = wStrList[i].IndexOf("=");
				// Pieces without '=', such as the tag name itself, or pieces starting with '=' are
				// skipped.
				if (weqAt <= 0)
				{
					continue;
				}
				int wColonAt = wStrList[i].IndexOf(":", 0, weqAt);
				SoapAttribute wAttrib = new SoapAttribute();
				wAttrib.elementValue = ExtractStringQuotes(wStrList[i].Substring(weqAt + 1, wStrList[i].Length - (weqAt + 1)));
				if (wColonAt > 0)
				{
					wAttrib.accessorName = wStrList[i].Substring(wColonAt + 1, weqAt - wColonAt - 1);
					wAttrib.namespaceName = wStrList[i].Substring(0, wColonAt);
				}
				else
				{
					wAttrib.accessorName = wStrList[i].Substring(0, weqAt);
				}
				wAttribArray.Add(wAttrib);
			}
			if (wAttribArray.Count > 0)
			{
				aSoapElement.SetAttribute(wAttribArray);
			}
		}

		public bool ExtractBeginTag(string soapMessage, ref int currentPos, ref bool isEndTag, ref bool isEmptyTag, out BeginTag bt)
		{
			int wIndexOfGreater = soapMessage.IndexOf(">", currentPos);
			bt = default(BeginTag);
			// currentPos points just past '<'. A '/' there marks an end tag and is stepped over.
			string str = soapMessage.Substring(currentPos, soapMessage.Length - 1 - currentPos);
			if (soapMessage.IndexOf("/", currentPos) == currentPos)
			{
				isEndTag = true;
				currentPos++;
			}
			if (wIndexOfGreater > currentPos)
			{
				// A '/' before '>' marks a self-closing tag. It is left out of the attribute text,
				// and trailing spaces are trimmed.
				isEmptyTag = soapMessage[wIndexOfGreater - 1] == '/';
				bt.tagAttributeString = soapMessage.Substring(currentPos, wIndexOfGreater - currentPos - (isEmptyTag ? 1 : 0)).TrimEnd();
				SplitNSFromMessage(bt.tagAttributeString, out bt.tagNS, out bt.tagAccessor);
				currentPos = wIndexOfGreater + 1;
				// GetNextChar leaves the position one past the first non-space character. If that
				// character is '<', the position steps back onto it so the caller finds the tag.
				// Otherwise the value runs to the next '<'. For example, "<a> hi</a>" gives "hi",
				// with leading spaces dropped and trailing ones kept.
				char wNextChar = GetNextChar(soapMessage, ref currentPos);
				if (wNextChar != '<' && currentPos < soapMessage.Length)
				{
					bt.tagValue = ExtractElementValue(soapMessage, ref currentPos);
				}
				else
				{
					bt.tagValue = "";
					currentPos--;
				}
				if (isEndTag)
				{
					// End tags are consumed but reported as false, and DecodeMessage treats that
					// as closing its level.
					return false;
				}
				return true;
			}
			return false;
		}

		public string ExtractElementValue(string soapMessage, ref int currentPos)
		{
			int wIndexOfLess = soapMessage.IndexOf('<', currentPos);
			// Starts one character back because GetNextChar has already stepped past the value's
			// first character. It relies on a later '<' being present.
			return soapMessage.Substring(currentPos - 1, wIndexOfLess - (currentPos - 1));
		}

		public char GetNextChar(string message, ref int position)
		{
			char c = ' ';
			while (c == ' ')
			{
				if (position >= message.Length)
				{
					break;
				}
				c = message[position];
				position++;
			}
			return c;
		}

		public void SplitNSFromMessage(string msgString, out string nsValue, out string accessor)
		{
			// "soap:Body" gives prefix "soap" and name "Body". "Body xmlns:a=..." gives name
			// "Body" with no prefix, because its colon comes after the space. Text with no colon
			// is taken whole as the name.
			int wColonAt = msgString.IndexOf(":");
			int wSpaceAt = msgString.IndexOf(" ");
			nsValue = "";
			accessor = "";
			if (wSpaceAt > 0 && wColonAt > 0 && wColonAt < wSpaceAt)
			{
				nsValue = msgString.Substring(0, wColonAt);
				accessor = msgString.Substring(wColonAt + 1, wSpaceAt - 1 - wColonAt);
			}
			else if (wSpaceAt < 0 && wColonAt > 0)
			{
				nsValue = msgString.Substring(0, wColonAt);
				accessor = msgString.Substring(wColonAt + 1, msgString.Length - 1 - wColonAt);
			}
			else if (wSpaceAt > 0 && wColonAt > 0 && wColonAt > wSpaceAt)
			{
				accessor = msgString.Substring(0, wSpaceAt);
			}
			else
			{
				accessor = msgString;
			}
		}

		/// <summary>
		/// Returns the first non-blank piece between quote characters, so "\"uri\"" gives uri. When
		/// every piece is blank, the input is returned unchanged, quotes included.
		/// </summary>
		public string ExtractStringQuotes(string msgString)
		{
			char[] wSplitChars = new char[2] { '\'', '"' };
			string[] wStrList = msgString.Trim().Split(wSplitChars);
			for (int i = 0; i < wStrList.Length; i++)
			{
				if (wStrList[i] != null && wStrList[i].Trim() != "")
				{
					return wStrList[i];
				}
			}
			return msgString;
		}
	}
}
