/*
 * CANopen node kinds stored in one byte; Unknown is zero, and each later member counts up from
 * there.
 */
namespace ZalmeMex.Features.CanOpen
{
	public enum CanOpenNodeType : byte
	{
		Unknown,
		Rectifiers,
		RectifierCordex,
		MCU,
		Extensions,
		LVDs,
		CDM,
		Central,
		T2S,
		Extension8R8D,
		ShuntMux,
		ConverterCordex,
		Lps,
		AdioCordex,
		McuRpfs
	}
}
