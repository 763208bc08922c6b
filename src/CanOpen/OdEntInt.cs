using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CanOpen
{
	/// <summary>
	/// Object dictionary entry exposing its raw CANopen value as an int through a pair of get and
	/// set converters.
	/// </summary>
	public class OdEntInt : OdEnt
	{
		public SomeDelegates.OdIntDelegate GetSetIntDelegate;

		public OdEntInt(CanOpenNode aCONode, string key, ushort anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds, SomeDelegates.OdIntDelegate anOnGetSet) : base(aCONode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds)
		{
			GetSetIntDelegate = anOnGetSet;
		}

		/// <summary>
		/// Reading returns 0 when no get converter is set, and writing does nothing when no set
		/// converter is set.
		/// </summary>
		public int Value
		{
			get
			{
				if (GetSetIntDelegate.GetDelegate != null) { return GetSetIntDelegate.GetDelegate(CoEntValue); }
				return 0;
			}
			set
			{
				if (GetSetIntDelegate.SetDelegate != null) { WriteDirectly(GetSetIntDelegate.SetDelegate(value)); }
			}
		}

		/// <summary>
		/// Stores the converted value locally without sending it to the node. A set converter must
		/// be present or the call throws.
		/// </summary>
		/// <summary>
		/// The newer callers' instance form of CanOpenNode.CheckAndUpdateIfNecessary(int, OdEntInt): writes the
		/// source when it differs from a valid value, and says whether it wrote.
		/// </summary>
		public bool CheckAndUpdateIfNecessary(int source)
		{
			return CanOpenNode.CheckAndUpdateIfNecessary(source, this);
		}

		public void EmulValue(int avalue) {
			CoEntValue = GetSetIntDelegate.SetDelegate(avalue);
		}

		public override string GetString => Value.ToString(CompasStaticVars.TheCultureInfo);

		public override object GetObject => Value;
	}
}
