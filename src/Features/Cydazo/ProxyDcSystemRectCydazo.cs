/*
 * Adapts a DC system to Cydazo rectifiers. It binds the standard DC-bus data, alarm and config
 * tables and attaches each offered module as a rectifier. On each slow refresh it rebuilds the bus
 * figures from the modules and sends the voltage setpoint. The figures come from every module in
 * CydazoMgr.DicoIdModule, not only the rectifiers of this DC system. The counts, alarms and
 * presence flag below all follow from them.
 */
using ZalmeMex.Abstractions;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using System;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.Cydazo
{
    public class ProxyDcSystemRectCydazo : ProxyDcSystemRect
    {
        private ProxyDcSystemRectCydazo(DcSystem dcsystem)
            : base(dcsystem)
        {
            // Configuration and float mode are set before MyDcSystem.InitTableAll is called.
            DcSysConfiguration = new DcSystemConfiguration(336f, 50f);

            MyDcMode.Value = EDcOperatingMode.Float;
            MyDcSystem.InitTableAll();
        }

        public static ProxyDcSystemRectCydazo BindWithDcSystem(DcSystem dcSytem)
        {
            return new ProxyDcSystemRectCydazo(dcSytem);
        }

        /// <summary>
        /// Always returns true, so the first Cydazo DC system takes every module. An existing
        /// rectifier at the module's index is rebound instead of a new one being created.
        /// </summary>
        public bool AddRectifierIfMatchesDefaultRules(CanCydazoModule canCydazoModule)
        {
            uint index = canCydazoModule.Info.Index;
            if (MyDcSystem.DicoOfRectifiers.ContainsKey(index))
            {
                ProxyRectifierCydazo.BindWithRectifier(MyDcSystem.DicoOfRectifiers[index], canCydazoModule);
            }
            else
            {
                Rectifier rect = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, index, 0);
                ProxyRectifierCydazo.BindWithRectifier(rect, canCydazoModule);
            }
            return true;
        }
        /// <summary>
        /// Registers the equipment description reference under the name CYDAZO.
        /// </summary>
        public override void InitTableDescription()
        {
            MyDcSystem.AddStandardEquipmentDescriptionReference(1, 2, "CYDAZO");
        }
        public override void InitTableData()
        {
            BindDa01DcMode();
            BindDa02PreviousDcMode();
            BindDa03SecondsSinceLastModeChange();

            BindDa11BusVoltage();
            BindaDa12RatioDeliveredOnAvailablePower();
            BindDa13MinutesSinceLastAcFailureBegin();
            BindaDa14MinutesSinceLastAcFailureEnd();

            BindDa21RectifiersOutputPower();
            BindaDa22RectifiersOutputCurrent();
            BindaDa32NumberOfPresentRectifier();
            BindDa34NumberOfActiveRectifier();
            BindDa35NumberOfACFailRectifier();
            BindDa36NumberOfDCFailRectifier();
            BindDa37NumberOfRemoteOffRectifier();
            BindDa38NumberOfOverTemperatureRectifier();
            BindaDa39NumberOfCommFailRectifier();
            BindDa44AverageInputVoltage();
        }

        public override void InitTableAlarm()
        {
            // alarm dc bus extra low
            BindEa01DcBusExtraLow(StdAlarmDcBusExtraLow);
            // alarm dc bus low
            BindEa02DcBusLow(StdAlarmDcBusLow);
            // alarm dc bus high
            BindEa03DcBusHigh(StdAlarmDcBusHigh);
            // alarm dc bus extra high
            BindEa04DcBusExtraHigh(StdAlarmDcBusExtraHigh);

            // alarm Mains failure
            BindEa06MainsFailure(() => { return NumberRectActive.Value == 0; });

            Bind10OneRectifierFailure();
            BindEa11MoreThanOneRectifierFailure();

            // Raised when fewer modules are present than ConfMinimalNumberOfRectifiers or any
            // rectifier is counted as comm-failed; with a minimum of 2 and one module registered,
            // 1 < 2 raises it.
            Ea12MissingRectifiers = new ElementAlarm(BindedEqu, 12, 
                               CStrGeneric.MissingConvertersCommLost, CStrGeneric.Converters,
                               SomeEnum.SeverityType.Major, 1,
                               () =>
                               {
                                   return NumberRectPresent.Value < ConfMinimalNumberOfRectifiers ||
                                   // check for failed rectifiers       
                                   NumberRectComFail.Value != 0;
                               },
                               "There is not enough rectifier according to the minimal number of rectifier configuration element." 
                               + " It can also a problem of communication with some rectifiers");

        }

        public override void InitTableConfig()
        {
            // bind the all DC bus related configuration elements
            BindCf01DcBusVotageAt25();
            BindCf02DcBusVoltageExtraLow();
            BindCf03DcBusVoltageExtraLowHyst();
            BindCf04DcBusVoltageLow();
            BindCf05DcBusVoltageLowHyst();
            BindCf06DcBusVoltageHigh();
            BindCf07DcBusVoltageHighHyst();
            BindCf08DcBusVoltageExtraHigh();
            BindCf09DcBusVoltageExtraHighHyst();

            // bind rectifier capacity
            Ec91MinimalNumberOfPresentRectifiers();

            // bind AC voltage variation configuration
            BindCf141AcVoltageLow();
            BindCf142AcVoltageHigh();
            BindCf143AcVoltageHysteris();

            MyDcSystem.AddStandardEquipmentConfig();
        }

        public override void RefreshSlow()
        {
            RefreshData();
            // Sends the float setpoint at 25 as both target and measured voltage, with 400 as the
            // ovp value, through CydazoMgr.SendVoltage and its 0xff index.
            CompasGlobals.CydazoMgr.SendVoltage(DcSysConfiguration.Vbus.Float25.Value, DcSysConfiguration.Vbus.Float25.Value, 400);
        }

        void RefreshData()
        {
            float volt = 0;
            float curr = 0;
            float vin = 0;
            uint num = 0;

            // Every module known to CydazoMgr is counted, whichever DC system it was given to.
            foreach (CanCydazoModule rect in CompasGlobals.CydazoMgr.DicoIdModule.Values)
            {
                num++;
                volt += rect.EntOutputVoltage.Value;
                curr += rect.EntOutputCurrent.Value;
                vin += rect.EntInputVoltage.Value;
            }

            // Voltages are averaged, currents summed, and power taken as average voltage times
            // total current. Modules at 53.0 V/10 A and 54.0 V/12 A give 53.5 V, 22 A and 1177 W.
            // With no modules both averages are set to 0 instead of dividing by zero.
            if (num > 0)
            {
                MyDcOutput.Voltage.Value = volt / num;
                AverageAcMainsVoltage.Value = vin / num;
            }
            else
            {
                MyDcOutput.Voltage.Value = 0;
                AverageAcMainsVoltage.Value = 0;
            }

            MyDcOutput.Current.Value = curr;
            MyDcOutput.Power.Value = MyDcOutput.Voltage.Value * MyDcOutput.Current.Value;

            // Each counted module is reported as both present and active; status contents do not
            // change these counts.
            NumberRectPresent.Value = num;
            NumberRectActive.Value = num;

            // The DC system is marked absent while no module is registered.
            MyDcSystem.Present = num != 0;
        }
    }
}
