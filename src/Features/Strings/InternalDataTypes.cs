namespace ZalmeMex.Features.Strings
{
	/// <summary>
	/// Kinds of measures that charts scale by their own rule (see the web charts): an element gives
	/// one as its DataType, and it is compared by reference.
	/// </summary>
	public static class InternalDataTypes
	{
		public static readonly InternalStr Temperature = InternalStr.New("temperature");
		public static readonly InternalStr RelativeHumidity = InternalStr.New("relative_humidity");
		public static readonly InternalStr Binary = InternalStr.New("binary");
		public static readonly InternalStr Voltage60 = InternalStr.New("voltage60");
		public static readonly InternalStr Watt = InternalStr.New("watt");
	}
}
