/*
 * Boolean view over the raw value: any nonzero value reads true, and setting writes 1 or 0 through
 * OdEnt.Write. CheckAndUpdateIfNecessary brings the device value in line with a wanted value
 * across repeated calls.
 */
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
namespace ZalmeMex.Features.CanOpen.OdEntries
{
	public class OdEntBool : OdEnt, IEntryBool, IEntry
	{
		public OdEntBool(CanOpenNode canOpenNode, string key, ushort anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds) : base(canOpenNode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds)
		{
		}

		public bool Value
		{
			get
			{
				return base.CoEntValue != 0u;
			}
			set
			{
				base.Write((uint)(value ? 1 : 0));
			}
		}

		public override string GetString
		{
			get
			{
				return this.Value.ToString(StringMgr.TheCultureInfo);
			}
		}

		public override object GetObject
		{
			get
			{
				return this.Value;
			}
		}

		/// <summary>
		/// True means nothing is left to do: a WriteError stops retrying, or the values match and
		/// WriteSuccess is set. False while invalid or right after queueing a write. Since Write
		/// clears Valid, later calls stay false until a new value arrives.
		/// </summary>
		public bool CheckAndUpdateIfNecessary(bool source)
		{
			if (this.WriteError)
			{
				return true;
			}
			if (!this.Valid)
			{
				return false;
			}
			if (this.Value != source)
			{
				this.Value = source;
				return false;
			}
			this.WriteSuccess = true;
			return true;
		}
	}
}
