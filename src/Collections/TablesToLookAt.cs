namespace ZalmeMex.Collections
{
	/// <summary>
	/// Which tables of an equipment CollOfElementNameGroupSubGroup.FilterEquipmentElementBy picks its elements from
	/// (all of them by default).
	/// </summary>
	public class TablesToLookAt
	{
		public bool Description = true;

		public bool Alarm = true;

		public bool Event = true;

		public bool Data = true;

		public bool Config = true;

		public bool Control = true;

		/// <summary>
		/// Every table.
		/// </summary>
		public static readonly TablesToLookAt All = new TablesToLookAt();

		/// <summary>
		/// Every table but the events.
		/// </summary>
		public static readonly TablesToLookAt AllButEvent = new TablesToLookAt { Event = false };
	}
}
