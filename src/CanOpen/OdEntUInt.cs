using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CanOpen
{
	/// <summary>
	/// Object dictionary entry exposing its raw CANopen value as a uint through a pair of get and
	/// set converters.
	/// </summary>
	public class OdEntUInt : OdEnt, IEntryUInt
	{
		public SomeDelegates.OdUIntDelegate OnGetSetUIntDelegate;

		public OdEntUInt(CanOpenNode aCONode, string key, ushort anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds, SomeDelegates.OdUIntDelegate anOnGetSetDelegate) : base(aCONode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds)
		{
			OnGetSetUIntDelegate = anOnGetSetDelegate;
		}

		/// <summary>
		/// Entry whose value is the raw value itself.
		/// </summary>
		public OdEntUInt(CanOpenNode aCONode, string key, ushort anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds) : this(aCONode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds, SomeDelegates.OdUIntDelegateNothing)
		{
		}

		public uint Value
		{
			get
			{
				if (OnGetSetUIntDelegate.GetDelegate != null) { return OnGetSetUIntDelegate.GetDelegate(CoEntValue); }
				return 0;
			}
			set
			{
				// Like the int entry, this setter writes through the set converter when one is
				// present.
				if (OnGetSetUIntDelegate.SetDelegate != null) { Write(OnGetSetUIntDelegate.SetDelegate(value)); }
				else { Write(value); }
			}
		}

		/// <summary>
		/// Stores the converted value locally without sending it and marks the entry valid. A set
		/// converter must be present.
		/// </summary>
		public void EmulValue(uint avalue) {
			CoEntValue = OnGetSetUIntDelegate.SetDelegate(avalue);
			Valid = true;
		}

		/// <summary>
		/// The emulated nodes' name (Features.Emulation.Nodes): as EmulValue, the value is stored locally,
		/// nothing is sent.
		/// </summary>
		public void Update(uint val)
		{
			EmulValue(val);
		}

		public override string GetString => Value.ToString(CompasStaticVars.TheNumberFormat);

		public override object GetObject => Value;
	}
}
