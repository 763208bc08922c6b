/*
 * Bridges CANopen object-dictionary reads and writes to the DC system's configuration values and
 * control elements. The value setters take the raw uint from the bus, convert it with a delegate's
 * GetDelegate, format the result with StringMgr.TheCultureInfo and hand that string to an
 * element's Set. The matching getters read the stored configuration value and turn it back into a
 * uint with the same delegate's SetDelegate. Alarm state is packed into one 32-bit mask, relays 1
 * to 32 are forwarded by index to TryGetRelay and TrySetRelay, and the command entries start a
 * Modbus write of a fixed string whenever they are written. The network address and mask are read
 * from the primary interface.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using static ZalmeMex.Features.CanOpen.OdEntries.SomeDelegates;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
    {
        #region Elements

        // this code is a generated code, part of the Delegate class generation, used to embbed code in the CANOpen device controller (acu, dc, ...)

												void BodySet_BoostActivationLowVoltage(uint val) { _ecBoostActivationLowVoltage.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// This getter reads ArmingLowVoltage, which its setter writes through
							/// _ecBoostActivationLowVoltage. The divide-by-100 delegate pair turns
							/// the raw uint into a float string for Set and turns the configured
							/// value back into a uint for the object dictionary.
							/// </summary>
							uint BodyGet_BoostActivationLowVoltage() { return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigBoost.ArmingLowVoltage.Value); }
							/// <summary>
							/// The value is formatted with StringMgr.TheCultureInfo, so that
							/// culture sets the decimal separator in the string sent to the
							/// element. If the delegate maps a raw 5400 to 54, the element gets
							/// "54". If it maps 5425 to 54.25, a comma-decimal culture would send
							/// "54,25".
							/// </summary>
							void BodySet_BoostTerminationVoltage(uint val) { _ecBoostTerminationVoltage.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// This getter reads EqualizeVoltage, and its setter writes
							/// _ecBoostTerminationVoltage, both with the divide-by-100 delegate.
							/// </summary>
							uint BodyGet_BoostTerminationVoltage() { return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigBoost.EqualizeVoltage.Value); }
							/// <summary>
							/// This is the same shape as the voltage setters but uses the
							/// divide-by-10 converter. If a raw 125 becomes 12.5, the string sent
							/// is "12.5" or "12,5" depending on StringMgr.TheCultureInfo.
							/// </summary>
							void BodySet_BoostTerminationCurrentThreshold(uint val) { _ecBoostTerminationCurrent.Set(FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// This getter reads TerminationCurrentThreshold, and its setter writes
							/// _ecBoostTerminationCurrent, both with the divide-by-10 delegate.
							/// </summary>
							uint BodyGet_BoostTerminationCurrentThreshold() { return FloatDivideBy10FromUint16.SetDelegate(DcSysConfiguration.MyConfigBoost.TerminationCurrentThreshold.Value); }
							/// <summary>
							/// OdUIntDelegateNothing is the converter for this entry and for the
							/// integer battery-test and rectifier-count entries below. The element
							/// receives the converted uint as text, with no scaling applied in this
							/// method.
							/// </summary>
							void BodySet_BoostTerminationTime(uint val) { _ecBoostTerminationTime.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// Battery-test period pair: the getter reads
							/// MyConfigTestBat.DaysPeriod and the setter writes
							/// EcBatteryTestInterval. The two sides use different objects, so a
							/// read returns the configuration value, not the element directly.
							/// </summary>
							uint BodyGet_BatTestPeriod() { return OdUIntDelegateNothing.SetDelegate(DcSysConfiguration.MyConfigTestBat.DaysPeriod.Value); }
							void BodySet_BatTestPeriod(uint val) { EcBatteryTestInterval.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// Discharge-ratio pair: the getter reads DischargeRatioCapacity and
							/// the setter writes EcBatteryTestDischargeRatio, both through the
							/// divide-by-100 converter.
							/// </summary>
							uint BodyGet_BatTestDichargeRatio() { return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigTestBat.DischargeRatioCapacity.Value); }
							void BodySet_BatTestDichargeRatio(uint val) { EcBatteryTestDischargeRatio.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// End-voltage pair: the getter reads MyConfigTestBat.EndVoltage and
							/// the setter writes EcBatteryTestEndVoltage, both with the
							/// divide-by-100 converter.
							/// </summary>
							uint BodyGet_BatTestEndVoltage() { return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigTestBat.EndVoltage.Value); }
							void BodySet_BatTestEndVoltage(uint val) { EcBatteryTestEndVoltage.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// This "CurrentThreshold" entry maps to DischargeCurrent on the
							/// configuration side and EcBatteryTestDischargeCurrent on the element
							/// side, scaled by the divide-by-10 converter.
							/// </summary>
							uint BodyGet_BatTestCurrentThreshold() { return FloatDivideBy10FromUint16.SetDelegate(DcSysConfiguration.MyConfigTestBat.DischargeCurrent.Value); }
							void BodySet_BatTestCurrentThreshold(uint val) { EcBatteryTestDischargeCurrent.Set(FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// The MIN variant maps to DischargeCurrentMin and
							/// EcBatteryTestMinimalDischargeCurrent with the same divide-by-10
							/// scaling as the entry above.
							/// </summary>
							uint BodyGet_BatTestCurrentThresholdMIN() { return FloatDivideBy10FromUint16.SetDelegate(DcSysConfiguration.MyConfigTestBat.DischargeCurrentMin.Value); }
							void BodySet_BatTestCurrentThresholdMIN(uint val) { EcBatteryTestMinimalDischargeCurrent.Set(FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// The duration entry maps to TimeOutInMinutes for reads and
							/// EcBatteryTestTimeOut for writes, with no scaling.
							/// </summary>
							uint BodyGet_BatTestDuration() { return OdUIntDelegateNothing.SetDelegate(DcSysConfiguration.MyConfigTestBat.TimeOutInMinutes.Value); }
							void BodySet_BatTestDuration(uint val) { EcBatteryTestTimeOut.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// Unlike the other getters, this reads ConfMinimalNumberOfRectifiers
							/// directly rather than a configuration item's .Value.
							/// </summary>
							uint BodyGet_MinimalNbOfPresentRectifiers() { return OdUIntDelegateNothing.SetDelegate(ConfMinimalNumberOfRectifiers); }
							void BodySet_MinimalNbOfPresentRectifiers(uint val) { EcMinimalNumberOfPresentRectifiers.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheCultureInfo)); }
							/// <summary>
							/// Builds the alarm word by setting bit Id-1 for every active alarm in
							/// TableAlarm. An empty table yields 0.
							/// </summary>
							uint BodyGet_DcSysAlarm() 
							{
							// The mask is built in an int and cast to UInt32 only on return. Bit
							// 31 is therefore negative while building but comes out as 0x80000000.
							int myAlarm=0;
							try
							{
							// Count is re-read on every pass, so the loop bound follows the
							// table's size while it runs.
							for (int ii=0;ii<TableAlarm.Count;ii=ii+1)
							{
							// An alarm counts only when it is on and its severity is not None. The
							// Id <= 32 test keeps the shift inside a 32-bit word.
							if (TableAlarm[ii].IsOn && TableAlarm[ii].SeverityType != ESeverity.None && TableAlarm[ii].Id <= 32)
							{
							// The cast binds before the subtraction, so the bit index is Id-1. For
							// example, alarms with Id 1 and Id 3 give 1 + 4 = 5, and Id 32 gives
							// 1<<31.
							myAlarm=myAlarm+((1<<(int)TableAlarm[ii].Id-1));
							}
							}
							}
							catch (Exception)
							{
							}
							// If an exception ends the loop, the bits gathered before it are still
							// returned.
							return (UInt32)myAlarm;
							}
							/// <summary>
							/// Each relay getter and setter pair fixes its own index from 1 to 32
							/// and forwards it to TryGetRelay or TrySetRelay. The CANopen entry
							/// number and the relay index therefore match one to one.
							/// </summary>
							uint Body_DcSysRelayStatus1() { return TryGetRelay(1); }
							/// <summary>
							/// The value is cast from uint to int before TrySetRelay, so values
							/// above int.MaxValue arrive negative.
							/// </summary>
							void Body_DcSysRelayStatus1_Set(uint val) { TrySetRelay(1, (int)val); }
							uint Body_DcSysRelayStatus2() { return TryGetRelay(2); }
							void Body_DcSysRelayStatus2_Set(uint val) { TrySetRelay(2, (int)val); }
							uint Body_DcSysRelayStatus3() { return TryGetRelay(3); }
							void Body_DcSysRelayStatus3_Set(uint val) { TrySetRelay(3, (int)val); }
							uint Body_DcSysRelayStatus4() { return TryGetRelay(4); }
							void Body_DcSysRelayStatus4_Set(uint val) { TrySetRelay(4, (int)val); }
							uint Body_DcSysRelayStatus5() { return TryGetRelay(5); }
							void Body_DcSysRelayStatus5_Set(uint val) { TrySetRelay(5, (int)val); }
							uint Body_DcSysRelayStatus6() { return TryGetRelay(6); }
							void Body_DcSysRelayStatus6_Set(uint val) { TrySetRelay(6, (int)val); }
							uint Body_DcSysRelayStatus7() { return TryGetRelay(7); }
							void Body_DcSysRelayStatus7_Set(uint val) { TrySetRelay(7, (int)val); }
							uint Body_DcSysRelayStatus8() { return TryGetRelay(8); }
							void Body_DcSysRelayStatus8_Set(uint val) { TrySetRelay(8, (int)val); }
							uint Body_DcSysRelayStatus9() { return TryGetRelay(9); }
							void Body_DcSysRelayStatus9_Set(uint val) { TrySetRelay(9, (int)val); }
							uint Body_DcSysRelayStatus10() { return TryGetRelay(10); }
							void Body_DcSysRelayStatus10_Set(uint val) { TrySetRelay(10, (int)val); }
							uint Body_DcSysRelayStatus11() { return TryGetRelay(11); }
							void Body_DcSysRelayStatus11_Set(uint val) { TrySetRelay(11, (int)val); }
							uint Body_DcSysRelayStatus12() { return TryGetRelay(12); }
							void Body_DcSysRelayStatus12_Set(uint val) { TrySetRelay(12, (int)val); }
							uint Body_DcSysRelayStatus13() { return TryGetRelay(13); }
							void Body_DcSysRelayStatus13_Set(uint val) { TrySetRelay(13, (int)val); }
							uint Body_DcSysRelayStatus14() { return TryGetRelay(14); }
							void Body_DcSysRelayStatus14_Set(uint val) { TrySetRelay(14, (int)val); }
							uint Body_DcSysRelayStatus15() { return TryGetRelay(15); }
							void Body_DcSysRelayStatus15_Set(uint val) { TrySetRelay(15, (int)val); }
							uint Body_DcSysRelayStatus16() { return TryGetRelay(16); }
							void Body_DcSysRelayStatus16_Set(uint val) { TrySetRelay(16, (int)val); }
							uint Body_DcSysRelayStatus17() { return TryGetRelay(17); }
							void Body_DcSysRelayStatus17_Set(uint val) { TrySetRelay(17, (int)val); }
							uint Body_DcSysRelayStatus18() { return TryGetRelay(18); }
							void Body_DcSysRelayStatus18_Set(uint val) { TrySetRelay(18, (int)val); }
							uint Body_DcSysRelayStatus19() { return TryGetRelay(19); }
							void Body_DcSysRelayStatus19_Set(uint val) { TrySetRelay(19, (int)val); }
							uint Body_DcSysRelayStatus20() { return TryGetRelay(20); }
							void Body_DcSysRelayStatus20_Set(uint val) { TrySetRelay(20, (int)val); }
							uint Body_DcSysRelayStatus21() { return TryGetRelay(21); }
							void Body_DcSysRelayStatus21_Set(uint val) { TrySetRelay(21, (int)val); }
							uint Body_DcSysRelayStatus22() { return TryGetRelay(22); }
							void Body_DcSysRelayStatus22_Set(uint val) { TrySetRelay(22, (int)val); }
							uint Body_DcSysRelayStatus23() { return TryGetRelay(23); }
							void Body_DcSysRelayStatus23_Set(uint val) { TrySetRelay(23, (int)val); }
							uint Body_DcSysRelayStatus24() { return TryGetRelay(24); }
							void Body_DcSysRelayStatus24_Set(uint val) { TrySetRelay(24, (int)val); }
							uint Body_DcSysRelayStatus25() { return TryGetRelay(25); }
							void Body_DcSysRelayStatus25_Set(uint val) { TrySetRelay(25, (int)val); }
							uint Body_DcSysRelayStatus26() { return TryGetRelay(26); }
							void Body_DcSysRelayStatus26_Set(uint val) { TrySetRelay(26, (int)val); }
							uint Body_DcSysRelayStatus27() { return TryGetRelay(27); }
							void Body_DcSysRelayStatus27_Set(uint val) { TrySetRelay(27, (int)val); }
							uint Body_DcSysRelayStatus28() { return TryGetRelay(28); }
							void Body_DcSysRelayStatus28_Set(uint val) { TrySetRelay(28, (int)val); }
							uint Body_DcSysRelayStatus29() { return TryGetRelay(29); }
							void Body_DcSysRelayStatus29_Set(uint val) { TrySetRelay(29, (int)val); }
							uint Body_DcSysRelayStatus30() { return TryGetRelay(30); }
							void Body_DcSysRelayStatus30_Set(uint val) { TrySetRelay(30, (int)val); }
							uint Body_DcSysRelayStatus31() { return TryGetRelay(31); }
							void Body_DcSysRelayStatus31_Set(uint val) { TrySetRelay(31, (int)val); }
							uint Body_DcSysRelayStatus32() { return TryGetRelay(32); }
							void Body_DcSysRelayStatus32_Set(uint val) { TrySetRelay(32, (int)val); }
							/// <summary>
							/// The command entries are write-only triggers. Their getters are
							/// static and always return 0, so reading one never reflects whether
							/// the command ran.
							/// </summary>
							static uint BodyGet_EcoBackToFloat() { return 0; }
							/// <summary>
							/// The written value is ignored: writing 0 fires the command just as
							/// writing 1 does. SetModbus receives the fixed text "1" together with
							/// MyDcSystem. When the element is null, the write does nothing and
							/// raises no error.
							/// </summary>
							void BodySet_EcoBackToFloat(uint a) { if (EcoBackToFloat != null)EcoBackToFloat.SetModbus("1", MyDcSystem); }
							static uint BodyGet_EcoStartBattTest() { return 0; }
							void BodySet_EcoStartBattTest(uint a) { if (EcoStartBattTest != null)EcoStartBattTest.SetModbus("1", MyDcSystem); }
							static uint BodyGet_EcoForceBattTest() { return 0; }
							void BodySet_EcoForceBattTest(uint a) { if (EcoForceBattTest != null)EcoForceBattTest.SetModbus("1", MyDcSystem); }
							static uint BodyGet_EcoStartBoostMode() { return 0; }
							void BodySet_EcoStartBoostMode(uint a) { if (EcoStartBoostMode != null)EcoStartBoostMode.SetModbus("1", MyDcSystem); }
							static uint BodyGet_EcoOpenTheLvd() { return 0; }
							/// <summary>
							/// The LVD, reset and save-to-MCU commands use private fields instead
							/// of the public properties used above, but follow the same null check
							/// and "1" write.
							/// </summary>
							void BodySet_EcoOpenTheLvd(uint a) { if (_ecoOpenTheLvd != null)_ecoOpenTheLvd.SetModbus("1", MyDcSystem); }
							static uint BodyGet_EcoCloseTheLvd() { return 0; }
							void BodySet_EcoCloseTheLvd(uint a) { if (_ecoCloseTheLvd != null)_ecoCloseTheLvd.SetModbus("1", MyDcSystem); }
							static uint BodyGet_EcoResetLastBatTestState() { return 0; }
							void BodySet_EcoResetLastBatTestState(uint a) { if (_ecoResetLastBatTestState != null)_ecoResetLastBatTestState.SetModbus("1", MyDcSystem); }
							static uint BodyGet_EcoSaveConfigurationInMCU() { return 0; }
							void BodySet_EcoSaveConfigurationInMCU(uint a) { if (_ecoSaveConfigurationInMCU != null)_ecoSaveConfigurationInMCU.SetModbus("1", MyDcSystem); }
							/// <summary>
							/// This entry reads as 0, and its setter has an empty body, so writes
							/// to it have no effect.
							/// </summary>
							static uint BodyGet_EcoAddTestData() { return 0; }
							static void BodySet_EcoAddTestData(uint a) { }
							/// <summary>
							/// The per-string commands differ from the plain ones in the text they
							/// send. Writing here calls EcoForceBattTest with "String 1" instead of
							/// "1", so the element receives which string to test.
							/// </summary>
							static uint BodyGet_EcoStartBattTest_String1() { return 0; }
							///<summary>EcForceBattTest</summary>
							void BodySet_EcoStartBattTest_String1(uint a) { if (EcoForceBattTest != null)EcoForceBattTest.SetModbus("String 1", MyDcSystem); }
							/// <summary>
							/// This does the same as the String1 entry but sends "String 2". Its
							/// getter likewise always returns 0.
							/// </summary>
							static uint BodyGet_EcoStartBattTest_String2() { return 0; }
							///<summary>EcForceBattTest</summary>
							void BodySet_EcoStartBattTest_String2(uint a) { if (EcoForceBattTest != null)EcoForceBattTest.SetModbus("String 2", MyDcSystem); }
							///<summary>Ip</summary>
							uint BodyGet_DcSysIp()
							{ return CompasGlobals.NetworkConfig.NetworkInterfaceInfoPrimary.MyIpUint(); }
							///<summary>Mask</summary>
							uint BodyGet_DcSysMask()
							{ return CompasGlobals.NetworkConfig.NetworkInterfaceInfoPrimary.MyMaskUint(); }

        //END:  this code is a generated code, part of the Delegate class generation, used to embbed code in the CANOpen device controller (acu, dc, ...)



        #endregion

        #region STATIC_READONLY_FIELDS

        #endregion

        #region FIELDS
        #endregion

        #region CONSTANTS

        #endregion
        #region FIELD_ACCESSORS      
        #endregion

        #region CONSTRUCTORS
        public partial class Options
        {
            /// <summary>
            /// Public mutable flag in the nested Options class. Any holder of an Options instance
            /// can change it.
            /// </summary>
            public bool McuHasHumiditySensor;

            /// <summary>
            /// The property exposes _specificConfig read-only; it has no setter, so it cannot be
            /// reassigned through this property.
            /// </summary>
            public ESpecificConfig SpecificConfig { get { return _specificConfig; } }
        }
        #endregion

        #region FIELD_ACCESSORS      
        #endregion

        #region PROPERTIES
        #endregion

        #region EVENTS
        #endregion

        #region PUBLIC_METHODS
        #endregion

        #region PRIVATE_METHODS
        #endregion

        #region PRIVATE_METHODS_THREAD
        #endregion

        #region PRIVATE_METHODS_TIMER
        #endregion

        #region STATIC_METHODS
        #endregion
    }
}
