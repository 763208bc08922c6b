using ZalmeMex.Features.Time;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Is updated from the powermeter or other device with an open time frame
	/// </summary>
	public class EntUIntR : EntUIntK, IEntryUIntR , IRefresh
	{
		#region Properties
		public int LastUpdateTime { get; set; }

		public uint TimeMsSinceLastRequest { get; set; }
		public uint TimeMsSinceLastUpdate {
			// Measured from the tick saved by Update; before any Update it counts from tick 0.
			get { return (uint)(CompasStaticVars.CachedTickCount - LastUpdateTime); }
		}
		public bool Valid { get; set; }
		#endregion

		#region Constructor
		public EntUIntR (IDevice dev, string uid):base(dev,uid)
		{
		}
		#endregion
		/// <summary>
		/// The cached tick count is stored instead of the live one, so the age is only as exact as
		/// that cache.
		/// </summary>
		public void Update (uint val)
		{
			LastUpdateTime = CompasStaticVars.CachedTickCount;
			Value = val;
		}
	}
}
