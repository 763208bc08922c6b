using Microsoft.Win32;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.Features.Platform
{
	/// <summary>
	/// Undefined is -1 and Cf is 0; the others follow in order, so append new modes at the end.
	/// </summary>
	public enum CompasMode
	{
		Undefined = -1,
		Cf,
		Pc,
		CfEmulator,
		PcEmulator,
		UnitTest,
		Linux,
		GateEntry,
		/// <summary>
		/// The cpx controller: it emulates no site and reads no start arguments.
		/// </summary>
		Cpx,
		/// <summary>
		/// The name the older parts of the program give the controller itself: the same as Cf.
		/// </summary>
		Normal = Cf
	}
}
