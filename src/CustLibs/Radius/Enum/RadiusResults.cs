/*
 * Outcome codes for a RADIUS exchange: zero is success, one is a challenge, and every failure is
 * negative.
 */
namespace ZalmeMex.CustLibs.Radius.Enum
{
	public enum RadiusResults
	{
		GenericError = -95,
		PacketLenghtIncorrect = -6,
		IdentifierNotMatching = -5,
		RequestRejected = -4,
		PacketTooSmall = -3,
		ConnectionRefused = -2,
		ServerUnreachable = -1,
		AuthenticationSuccessful = 0,
		Challenged = 1
	}
}
