/*
 * Integer view over the raw value, converted through GetSetIntDelegate as in the float entry.
 * CheckAndUpdateIfNecessary has the same contract as the boolean entry's.
 */
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Strings;
namespace ZalmeMex.Features.CanOpen.OdEntries
{
	public class OdEntInt : OdEnt
	{
		public SomeDelegates.OdIntDelegate GetSetIntDelegate;

		public OdEntInt(CanOpenNode canOpenNode, string key, ushort anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds, SomeDelegates.OdIntDelegate anOnGetSet) : base(canOpenNode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds)
		{
			this.GetSetIntDelegate = anOnGetSet;
		}

		public int Value
		{
			get
			{
				if (this.GetSetIntDelegate.GetDelegate != null)
				{
					return this.GetSetIntDelegate.GetDelegate(base.CoEntValue);
				}
				return 0;
			}
			set
			{
				if (this.GetSetIntDelegate.SetDelegate != null)
				{
					base.Write(this.GetSetIntDelegate.SetDelegate(value));
				}
			}
		}

		/// <summary>
		/// Needs SetDelegate set. Valid keeps its current state.
		/// </summary>
		public void EmulValue(int avalue)
		{
			base.CoEntValue = this.GetSetIntDelegate.SetDelegate(avalue);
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
		/// True when WriteError is set or the values match; false while invalid or after queueing a
		/// write. Without SetDelegate the setter does nothing, so a mismatch keeps returning false.
		/// </summary>
		public bool CheckAndUpdateIfNecessary(int source)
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
