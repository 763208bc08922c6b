using System.Text;
using System.Threading;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// An event of the program (an equipment's sub-equipment change ...) that is counted, so that the debug
	/// summary tells how many such events the program holds.
	/// </summary>
	public class CountableEventHandler
	{
		private static int _count;

		public CountableEventHandler()
		{
			Interlocked.Increment(ref _count);
		}

		/// <summary>
		/// Appends the number of events made, one line.
		/// </summary>
		public static void AppendSummary(StringBuilder strB)
		{
			strB.Append("CountableEventHandler: " + _count + "\r\n");
		}
	}
}
