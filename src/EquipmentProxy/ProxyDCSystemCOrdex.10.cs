
/*
 * Adds lookup helpers to the Cordex DC system proxy that read or change alarm relay numbers and
 * rectifier output currents, returning 0 or doing nothing when an id is unknown, plus the
 * load-share state enum and the battery and output value structs.
 */
namespace ZalmeMex.EquipmentProxy
{
	public partial class ProxyDCSystemCordex : ProxyDCSystem
	{
		/// <summary>
		/// Returns 0 both for an unknown alarm id and for an alarm on relay 0.
		/// </summary>
		public uint TryGetRelay(uint a) {
			if (TableAlarm.Contains(a)) { return (uint)TableAlarm[a].RelayNumber; }
			return 0;
		}

		public void TrySetRelay(uint a, int value) {
			// Only relay numbers 0 to 4 are stored; other values and unknown ids are ignored
			// without notice.
			if (TableAlarm.Contains(a) && value < 5 && value >= 0) { TableAlarm[a].RelayNumber = value; }
		}

		public float TryGetRectifierCurrent(uint rectId) {
			// A missing rectifier id and any exception raised during the lookup both yield 0.
			try {
				if (DicoOfRectifiers.ContainsKey(rectId)) { return DicoOfRectifiers[rectId].ProxyRectifierCordex.OutputCurrent; }
				return 0;
			} catch (System.Exception) { return 0; }
		}

		public enum LoadShareState
		{
			Done,
			RequestingCurrentUpdate,
		}

		public struct Battery
		{
			public float Current;
			public float Power;
			public float Temperature;
		}

		public struct Output
		{
			public float Voltage;
			public float Current;
			public float CurrentPhase0;
			public float CurrentPhase1;
			public float CurrentPhase2;
			public float CurrentPhase3;
			public float CurrentMax;
			public float CurrentMaxNominal;
			public float CurrentMaxNominalOnlyActive;
			public float Power;
			public float PowerPhase0;
			public float PowerPhase1;
			public float PowerPhase2;
			public float PowerPhase3;
			public float PowerMax;
			public float PowerMaxNominal;
			public float PowerLoad;
			public float CurrentLoad;
		}
	}
}
