/*
 * Alarm categories for the T2S device: system, module, both, specific, site, Dc, battery and SBP.
 * No member has an explicit value, so they count from zero in declaration order, with System at 0
 * and SBP at 7. Adding a member anywhere but at the end shifts the numbers of every member after
 * it.
 */
using System;
using System.ComponentModel.Design.Serialization;
using Microsoft.SqlServer.Server;
using ZalmeMex.Collections;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using Object = System.Object;

namespace ZalmeMex.Devices.CanOpen.Gardera
{
	public enum T2SAlarmType
	{
		System,
		Module,
		Both,
		Specific,
		Site,
		Dc,
		Battery,
		SBP
	}
}
