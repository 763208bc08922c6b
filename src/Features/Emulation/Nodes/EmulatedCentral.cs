using System.Runtime.CompilerServices;
using ZalmeMex.Devices.CanOpen.Landatra.Remote;
using ZalmeMex.Features.Emulation.System;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.Nodes
{
	/// <summary>
	/// Emulated remote-feeding central node whose preset readings depend on the upconverter shelf
	/// type chosen at construction.
	/// </summary>
	public class EmulatedCentral : EmulatedNode
	{
		public EmulatedCentral(CompasGlobals compasGlobals, uint id, ProxyRemotePowerFeedingSystemLandatra.UpConvShelfType shelfType, EmulatedSystemRemotePowerFeeding.OtherParam otherParam) : base(compasGlobals, id)
		{
			this.MyNode = new NodeCentral(this.CanOpenMgr, ZalmeMex.Features.CanBus.DeviceInfoCanNode.IxdefenDefaultEmulated(this));
			this.MyCanOpenNode = this.MyNode;
			this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo("SOFT 000 02201", "9413 044 89421", "CEM03");
			this._shelfType = shelfType;
			this.MyNode.CoTensionEntree.Update(54.2f);
			this.MyNode.CoTemperature.Update(42f);
			// Default shelves get one preset set and Cp053 shelves another; any other shelf type
			// keeps only the input voltage and temperature set above.
			if (shelfType == ProxyRemotePowerFeedingSystemLandatra.UpConvShelfType.Default)
			{
				this.MyNode.CoRemoteSiteInf[0].CoTemperatureRemote.EmulValue(21);
				this.MyNode.CoRemoteSiteInf[1].CoTemperatureRemote.EmulValue(-5);
				this.MyNode.CoRemoteSiteInf[2].CoTemperatureRemote.EmulValue(23);
				this.MyNode.CoRemoteSiteInf[3].CoTemperatureRemote.EmulValue(24);
				this.MyNode.CoAlarmSlot0.EmulValue(0U);
				// Alarm slots are packed four per 32-bit word, so each value fills four slots at
				// once.
				this.MyNode.CoAlarmSlot1To4.EmulValue(17170688U);
				this.MyNode.CoAlarmSlot5To8.EmulValue(16843009U);
				this.MyNode.CoAlarmSlot9To12.EmulValue(393217U);
				this.MyNode.CoAlarmSlot13To16.EmulValue(16777216U);
				// Remote site types depend on the system variant: TwentyRack80Remote gives every
				// site the same type, other variants give each site its own.
				if (otherParam == EmulatedSystemRemotePowerFeeding.OtherParam.TwentyRack80Remote)
				{
					this.MyNode.CoRemoteSiteInf[0].CoTypeRemote.EmulValue(5U);
					this.MyNode.CoRemoteSiteInf[1].CoTypeRemote.EmulValue(5U);
					this.MyNode.CoRemoteSiteInf[2].CoTypeRemote.EmulValue(5U);
					this.MyNode.CoRemoteSiteInf[3].CoTypeRemote.EmulValue(5U);
				}
				else
				{
					this.MyNode.CoRemoteSiteInf[0].CoTypeRemote.EmulValue(8U);
					this.MyNode.CoRemoteSiteInf[1].CoTypeRemote.EmulValue(2U);
					this.MyNode.CoRemoteSiteInf[2].CoTypeRemote.EmulValue(4U);
					this.MyNode.CoRemoteSiteInf[3].CoTypeRemote.EmulValue(1U);
				}
				// Node 95 overrides the first two site types chosen above, so this check has to
				// stay after the variant branch.
				if (this.MyNode.MyNodeId == 95U)
				{
					this.MyNode.CoRemoteSiteInf[0].CoTypeRemote.EmulValue(13U);
					this.MyNode.CoRemoteSiteInf[1].CoTypeRemote.EmulValue(13U);
				}
				// These are raw integer readings, not scaled floats like the Update calls.
				this.MyNode.CoRemoteSiteInf[0].CoTensionEntreeRemote.EmulValue(51456U);
				this.MyNode.CoRemoteSiteInf[1].CoTensionEntreeRemote.EmulValue(51712U);
				this.MyNode.CoRemoteSiteInf[2].CoTensionEntreeRemote.EmulValue(51968U);
				this.MyNode.CoRemoteSiteInf[3].CoTensionEntreeRemote.EmulValue(52224U);
				return;
			}
			else
			{
				// Shelf types other than Default and Cp053 get no remote site presets.
				if (this._shelfType != ProxyRemotePowerFeedingSystemLandatra.UpConvShelfType.Cp053)
				{
					return;
				}
				this.MyNode.CoRemoteSiteInf[0].CoTemperatureRemote.EmulValue(21);
				this.MyNode.CoRemoteSiteInf[1].CoTemperatureRemote.EmulValue(12);
				this.MyNode.CoRemoteSiteInf[2].CoTemperatureRemote.EmulValue(30);
				this.MyNode.CoRemoteSiteInf[3].CoTemperatureRemote.EmulValue(0);
				this.MyNode.CoAlarmSlot0.EmulValue(0U);
				this.MyNode.CoAlarmSlot1To4.EmulValue(16842752U);
				this.MyNode.CoAlarmSlot5To8.EmulValue(65798U);
				this.MyNode.CoAlarmSlot9To12.EmulValue(258U);
				this.MyNode.CoAlarmSlot13To16.EmulValue(16777216U);
				this.MyNode.CoRemoteSiteInf[0].CoTypeRemote.EmulValue(14U);
				this.MyNode.CoRemoteSiteInf[1].CoTypeRemote.EmulValue(14U);
				this.MyNode.CoRemoteSiteInf[2].CoTypeRemote.EmulValue(14U);
				// The fourth site is left as type 0 with zero voltages, so only three sites carry
				// readings.
				this.MyNode.CoRemoteSiteInf[3].CoTypeRemote.EmulValue(0U);
				this.MyNode.CoRemoteSiteInf[0].CoTensionEntreeRemote.EmulValue(13825U);
				this.MyNode.CoRemoteSiteInf[1].CoTensionEntreeRemote.EmulValue(15105U);
				this.MyNode.CoRemoteSiteInf[2].CoTensionEntreeRemote.EmulValue(14337U);
				this.MyNode.CoRemoteSiteInf[3].CoTensionEntreeRemote.EmulValue(0U);
				this.MyNode.CoRemoteSiteInf[0].CoTensionSortieRemote.EmulValue(45313U);
				this.MyNode.CoRemoteSiteInf[1].CoTensionSortieRemote.EmulValue(4U);
				this.MyNode.CoRemoteSiteInf[2].CoTensionSortieRemote.EmulValue(3U);
				this.MyNode.CoRemoteSiteInf[3].CoTensionSortieRemote.EmulValue(0U);
				return;
			}
		}

		public NodeCentral MyNode;

		private readonly ProxyRemotePowerFeedingSystemLandatra.UpConvShelfType _shelfType;
	}
}
