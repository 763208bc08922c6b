namespace ZalmeMex.Collections
{
	/// <summary>
	/// Which tables of an equipment a filter of its elements looks at; a new one looks at all six.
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
		/// All six tables (a new instance each time, so a caller may change it).
		/// </summary>
		public static TablesToLookAt All
		{
			get { return new TablesToLookAt(); }
		}

		/// <summary>
		/// Every table but the events.
		/// </summary>
		public static TablesToLookAt AllButEvent
		{
			get { return new TablesToLookAt { Event = false }; }
		}
	}
}
