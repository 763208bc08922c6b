/*
 * Holds two shared text entries for CAN node removal and for enabling or disabling nodes, both
 * built with StrPtr.NewSpecific.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
	public static class CStrEmulation
	{
		/// <summary>
		/// An explicit static constructor, even an empty one, makes the field initializers run when
		/// the class is first used.
		/// </summary>
		static CStrEmulation()
		{

		}
		// ----------------------------------------------------------------------------- CANDriver (1/1)
		public static readonly StrPtr RemoveNodeCANDriverIdNodeId	  = StrPtr.NewSpecific("Remove Node CANDriverID:NodeID");
		public static readonly StrPtr EnableDisableNodes			  = StrPtr.NewSpecific("Enable-Disable Nodes");
	}
}
