/*
 * Builds the CCI description table for this DC system proxy and provides helpers for relay state
 * conversion, rectifier loss estimates and alarm relay access. InitTableDescription clears
 * TableDescription, then fills it from the master node's product data; with no master node it adds
 * only an empty product reference. The two loss helpers split the rectifier count NumberRectActive
 * + NumberRectRemoteOff differently. GetSmartSavingsInWatt subtracts one loss from the other. All
 * three return 0 when no rectifier model is set.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

using ZalmeMex;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Elements;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen;
using ZalmeMex.Entry;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
	/// <summary>
	/// Classe qui aura pour role de créer la table des descriptions de ce qui sera affiché en CCI.
	/// </summary>
	public	partial class ProxyDcSystemCar : ProxyDcSystem
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		string GetRelayStateString   (bool   state){
			// The mapping is inverted: true gives Deenergized and false gives Energized.
			return state ? CStrSensAct.Deenergized.Str : CStrSensAct.Energized.Str;
		}
		[MethodImpl (MethodImplOptions.NoInlining)]
			int    GetRelayStateInt (bool   state){
			// Keeps the same inverted convention as the string form: true gives 0, false gives 1.
			return state ? 0 : 1;
		}
		[MethodImpl (MethodImplOptions.NoInlining)]
		float SystemLossWithOptimization		  (){
			if (TheRectifierModel != null) {
				// Example: 5 active, 1 remote off and an optimised count of 4 call
				// GetSystemLossSimple(power, 4, 2). With fewer rectifiers than the optimised
				// count, the result is 0.
				if (NumberRectActive + NumberRectRemoteOff >= _numberRectEfficiencyOptimised)
				{
					return TheRectifierModel.GetSystemLossSimple (MyDcOutput.Power, _numberRectEfficiencyOptimised, NumberRectActive + NumberRectRemoteOff - _numberRectEfficiencyOptimised);
				}
			}

			return 0;
		}
		[MethodImpl (MethodImplOptions.NoInlining)]
		float SystemLossWithoutOptimization		  (){
			if (TheRectifierModel != null) {
				// Baseline case: every counted rectifier is in the first group and none in the
				// second.
				return TheRectifierModel.GetSystemLossSimple (MyDcOutput.Power, NumberRectActive + NumberRectRemoteOff, 0);
			}

			return 0;
		}
		[MethodImpl (MethodImplOptions.NoInlining)]
		float GetSmartSavingsInWatt		  (){
			if (TheRectifierModel == null)
				return 0;

			// This mirrors the guard in SystemLossWithOptimization. Without it, the optimised loss
			// would be 0 and the whole baseline loss would be reported as savings.
			if (NumberRectActive + NumberRectRemoteOff < _numberRectEfficiencyOptimised)
				return 0;

			// Savings are the baseline loss minus the optimised loss. When too few rectifiers
			// exist for the optimised case, no savings are reported.
			float loss    = SystemLossWithoutOptimization() - SystemLossWithOptimization ();

			return loss;
		}

		/// <summary>
		/// Description des différentes entrées de la table (= les Professional Info) pour le CCI (Computer Control Interface) 
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public	override void	 InitTableDescription	(){
			// Clearing first means each call rebuilds the table instead of adding to earlier
			// entries.
			TableDescription.Clear();

			if(MyNodeMcuMaster != null){
				MyDcSystem.AddStandardEquipmentDescriptionReference (1, 2, MyNodeMcuMaster.ProductName.ValueString);
				new ElementDescription (BindedEqu,  11, CStrGeneral.ProductName,       CStrGeneral.Description, CStrGeneral.ProductInfo, MyNodeMcuMaster.ProductName,                      "The product name of the DC system monitoring" );
				new ElementDescription (BindedEqu,  12, CStrGeneral.HardwareReference, CStrGeneral.Description, CStrGeneral.ProductInfo, 
				MyNodeMcuMaster.HwInfo,                     "The hardware reference of the DC system monitoring");
				new ElementDescription (BindedEqu,  14, CStrGeneral.SoftwareReference, CStrGeneral.Description, CStrGeneral.ProductInfo, MyNodeMcuMaster.SwInfo,                      "The software reference of the DC system monitoring", LicInfo.Asset);
				new ElementDescription (BindedEqu,  16, CStrGeneral.SerialNumber,      CStrGeneral.Description, CStrGeneral.ProductInfo, MyNodeMcuMaster.SerialNumber,                   "The serial number of the DC system monitoring", LicInfo.Asset);
				new ElementDescription (BindedEqu,  18, CStrGeneral.ManufacturingDate, CStrGeneral.Description, CStrGeneral.ProductInfo, MyNodeMcuMaster.TheObjDictStdLandatraEntry.MfgDates,    "The production date of the DC system monitoring", LicInfo.Asset);
			}
			else
				MyDcSystem.AddStandardEquipmentDescriptionReference (1, 2, "");

			// Ids 11 and 14 are only created above when a master node exists.
			BindedEqu.DescriptionIdsToDisplayInSummary = new ListOfIds { 1, 2,
			11, 14,
			 };

		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		uint TryGetRelay(uint number){
			// An unknown alarm number reads as relay 0.
			if (TableAlarm.Contains (number)) {
				return (uint)TableAlarm[number].RelayNumber;
			} else return 0;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		void TrySetRelay(uint number, int value){
			// The write is silently skipped when the alarm is unknown or the value is outside 0 to
			// 4.
			if(TableAlarm.Contains (number))
			if (value < 5 && value >= 0) 
				TableAlarm[number].RelayNumber = value;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		float TryGetRectifierCurrent(uint id){
			// An unknown id or any exception, including one from ProxyCarOf, yields 0.
			try {
				if (DicoOfRectifiers.ContainsKey (id)) 
					return ProxyCarOf(DicoOfRectifiers [id]).OutputCurrent.Value;
				else return 0;
			} catch (Exception ) {
				return 0;
			}
		}
	}
}
