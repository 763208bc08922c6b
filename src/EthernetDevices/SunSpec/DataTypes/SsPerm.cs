namespace ZalmeMex.EthernetDevices.SunSpec.DataTypes
{
	/// <summary>
	/// The access a SunSpec register field allows (SsData.Permission): the fields of this version
	/// are all read only.
	/// </summary>
	public enum SsPerm
	{
		RO
	}
}
