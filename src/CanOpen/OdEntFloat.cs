using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CanOpen
{
	/// <summary>
	/// Object dictionary entry exposing its raw CANopen value as a float through a pair of get and
	/// set converters.
	/// </summary>
	public class OdEntFloat : OdEnt, IEntryFloat
	{
		public SomeDelegates.OdFloatDelegate OnGetSetDelegate;

		public string FormatString = "F1";

		public OdEntFloat(CanOpenNode aCONode, string key, ushort anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds, SomeDelegates.OdFloatDelegate anOnGetSet) : base(aCONode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds)
		{
			OnGetSetDelegate = anOnGetSet;
		}

		/// <summary>
		/// Reading returns 0 when no get converter is set, and writing does nothing when no set
		/// converter is set.
		/// </summary>
		public float Value
		{
			get
			{
				if (OnGetSetDelegate.GetDelegate != null) { return OnGetSetDelegate.GetDelegate(CoEntValue); }
				return 0f;
			}
			set
			{
				if (OnGetSetDelegate.SetDelegate != null) { Write(OnGetSetDelegate.SetDelegate(value)); }
			}
		}

		/// <summary>
		/// Stores the converted value locally without sending it and marks the entry valid. A set
		/// converter must be present.
		/// </summary>
		public void EmulValue(float avalue)
		{
			CoEntValue = OnGetSetDelegate.SetDelegate(avalue);
			Valid = true;
		}

		/// <summary>
		/// As EmulValue: the emulated nodes of Features.Emulation set their values this way.
		/// </summary>
		public void Update(float avalue)
		{
			CoEntValue = OnGetSetDelegate.SetDelegate(avalue);
			Valid = true;
		}

		public override string GetString => Value.ToString(FormatString, CompasStaticVars.TheNumberFormat);

		public override object GetObject => Value;
	}
}
