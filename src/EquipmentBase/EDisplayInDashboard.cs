/*
 * Choice of dashboard display: keep the default behavior, or force display on or off. Default is
 * zero, so an unset field means default.
 */
using ZalmeMex.Devices;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Json;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentBase
{
	public enum EDisplayInDashboard
	{
		Default = 0,
		OverrideTrue = 1,
		OverrideFalse = 2
	}
}
