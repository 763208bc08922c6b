/*
 * Declares the RADIUS attribute types and packet codes as enums whose values are the bytes sent on
 * the wire. It also declares two static helpers that map each enum member to its text. Each
 * helper's dictionary is filled by its static constructor, once, the first time that helper is
 * used.
 */
using System.Collections.Generic;

namespace ZalmeMex.CustLibs.Radius.Enum
{
	/// <summary>
	/// RADIUS attribute types (RFC 2865 and RFC 2866); the value is the type byte of the attribute.
	/// </summary>
	public enum AttributeTypes
	{
		UserName = 1,
		UserPassword = 2,
		CHAPPassword = 3,
		NASIPAddress = 4,
		NASPort = 5,
		ServiceType = 6,
		FramedProtocol = 7,
		FramedIPAddress = 8,
		FramedIPNetmask = 9,
		FramedRouting = 10,
		FilterId = 11,
		FramedMTU = 12,
		FramedCompression = 13,
		LoginIPHost = 14,
		LoginService = 15,
		LoginTCPPort = 16,
		/// <summary>
		/// Values 17 and 21 are skipped, as are 53 to 59 further down. A byte such as 17 cast to
		/// AttributeTypes still gives a value, but that value has no key in dico.
		/// </summary>
		ReplyMessage = 18,
		CallbackNumber = 19,
		CallbackId = 20,
		FramedRoute = 22,
		FramedIPXNetwork = 23,
		State = 24,
		Class = 25,
		VendorSpecific = 26,
		SessionTimeout = 27,
		IdleTimeout = 28,
		TerminationAction = 29,
		CalledStationId = 30,
		CallingStationId = 31,
		NASIdentifier = 32,
		ProxyState = 33,
		LoginLATService = 34,
		LoginLATNode = 35,
		LoginLATGroup = 36,
		FramedAppleTalkLink = 37,
		FramedAppleTalkNetwork = 38,
		FramedAppleTalkZone = 39,
		AcctStatusType = 40,
		AcctDelayTime = 41,
		AcctInputOctets = 42,
		AcctOutputOctets = 43,
		AcctSessionId = 44,
		AcctAuthentic = 45,
		AcctSessionTime = 46,
		AcctInputPackets = 47,
		AcctOutputPackets = 48,
		AcctTerminateCause = 49,
		AcctMultiSessionId = 50,
		AcctLinkCount = 51,
		CHAPChallenge = 60,
		NASPortType = 61,
		PortLimit = 62,
		LoginLATPort = 63
	}

	/// <summary>
	/// The name of each attribute type, as RFC 2865 and RFC 2866 write it.
	/// </summary>
	public static class AttributeTypesHelper
	{
		/// <summary>
		/// The keys are exactly the declared members; looking up any other value throws
		/// KeyNotFoundException.
		/// </summary>
		public static readonly Dictionary<AttributeTypes, string> dico = new Dictionary<AttributeTypes, string>();

		static AttributeTypesHelper()
		{
			foreach (AttributeTypes type in System.Enum.GetValues(typeof(AttributeTypes)))
			{
				// The text is the member's C# name, so VendorSpecific (26) maps to
				// "VendorSpecific", with no hyphens.
				dico[type] = type.ToString();
			}
		}
	}

	/// <summary>
	/// RADIUS packet codes (RFC 2865 and RFC 2866), the first byte of a packet.
	/// </summary>
	public enum PacketTypeCodes
	{
		AccessRequest = 1,
		AccessAccept = 2,
		AccessReject = 3,
		AccountingRequest = 4,
		AccountingResponse = 5,
		AccessChallenge = 11,
		StatusServer = 12,
		StatusClient = 13,
		Reserved = 255
	}

	public static class PacketTypeCodesHelper
	{
		public static readonly Dictionary<PacketTypeCodes, string> dico = new Dictionary<PacketTypeCodes, string>();

		static PacketTypeCodesHelper()
		{
			foreach (PacketTypeCodes code in System.Enum.GetValues(typeof(PacketTypeCodes)))
			{
				// For example, AccessChallenge (11) maps to "AccessChallenge", and Reserved (255)
				// maps to "Reserved".
				dico[code] = code.ToString();
			}
		}
	}
}
