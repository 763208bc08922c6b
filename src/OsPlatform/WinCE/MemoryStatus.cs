using System;
using System.Text;

namespace ZalmeMex.OsPlatform.WinCE
{
	/// <summary>
	/// The memory of the process for the threads report (Features/Threads), which shows it on the
	/// WinCE controller: the working set and what the garbage collector holds.
	/// </summary>
	public static class MemoryStatus
	{
		public static void AppendMemoryStatus(StringBuilder strB)
		{
			strB.Append("Working Set: " + Environment.WorkingSet / 1024 + " KB\r\n");
			strB.Append("GC Total Memory: " + GC.GetTotalMemory(false) / 1024 + " KB\r\n");
		}
	}
}
