using System;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Specific;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Csv;

namespace ZalmeMex.Features.Snmp
{
	/// <summary>
	/// Values start at 1, so 0 means no privacy algorithm.
	/// </summary>
	public enum Snmpv3PrivacyAlgorithm
	{
		Des=1,
		Aes=2,
		ThreeDes=3
	}
	/// <summary>
	/// Md5 is 0 and Sha is 1, while the trap enum starts at 1, so values must be converted rather
	/// than cast between them.
	/// </summary>
	public enum Snmpv3AuthAlgorithm
	{
		Md5,
		Sha,
		Any=2
	}

	public enum Snmpv3TrapAuthAlgorithm
	{
		Md5 = 1,
		Sha = 2
	}
	/// <summary>
	/// Values are the SNMP ASN.1 BER tag bytes, so they must not be renumbered.
	/// </summary>
	public enum SnmpagentObjTypes2
	{
        /// <summary>
        /// INTEGER
        /// </summary>
        OtInteger = 0x02,
        /// <summary>
        /// OctetString
        /// </summary>
        OtOctetString = 0x04,
        /// <summary>
        /// Null
        /// </summary>
        OtNull = 0x05,
        /// <summary>
        /// OBJECT IDENTIFIER
        /// </summary>
        OtObjectId = 0x06,
        /// <summary>
        /// IPAddress
        /// </summary>
        OtIpAddress = 0x40,
        /// <summary>
        /// Counter32
        /// </summary>
        OtCounter32 = 0x41,
        /// <summary>
        /// Gauge32
        /// </summary>
        OtGauge32 = 0x42,
        /// <summary>
        /// TimeTicks
        /// </summary>
        OtTimeTicks = 0x43,
        /// <summary>
        /// Opaque
        /// </summary>
        OtOpaque = 0x44,
        /// <summary>
        /// NsapAddress
        /// </summary>
        OtNsap = 0x45,
        /// <summary>
        /// Counter64
        /// </summary>
        OtCounter64 = 0x46,
        /// <summary>
        /// Type for unsigned integer 32.
        /// </summary>
        OtUnsignedInteger32 = 0x47,
        /// <summary>
        /// No such object exception.
        /// </summary>
        OtNoSuchObject = 0x80,
        /// <summary>
        /// No such instance exception.
        /// </summary>
        OtNoSuchInstance = 0x81,
        /// <summary>
        /// End of MIB view exception.
        /// </summary>
        OtEndOfMibView =0x82
    }
}
