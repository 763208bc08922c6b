namespace ZalmeMex.Helpers
{
	/// <summary>
	/// What the user tells of a site: its name, descriptions, postal address and GPS position.
	/// The site proxies show and set each part as a description element. "Comp@s Site" is the
	/// name a site has until the user names it.
	/// </summary>
	public class DescriptionUser
	{
		public string Name = "Comp@s Site";
		public string ShortDescription = "Compas Site Description";
		public string Info = "none";
		public string ContactName = "undefined";
		public string Location = "undefined";
		public Address TheAddress = new Address();
		public GpsPosition TheGpsPosition = new GpsPosition();

		public class Address
		{
			public string Street = "undefined";
			public string City = "undefined";
			public string Province = "undefined";
			public string PostalCode = "undefined";
			public string ZipCode = "undefined";
			public string Region = "undefined";
			public string Country = "undefined";
		}

		/// <summary>
		/// Degrees of latitude (-90 to 90) and longitude (-180 to 180), and the altitude.
		/// </summary>
		public class GpsPosition
		{
			public float Latitude;
			public float Longitude;
			public float Altitude;
		}
	}
}
