/*
 * Binds a CXC SNMP device to a DCSystem equipment. It builds the system's description, data and
 * alarm tables from the device's entries. The proxy is constructed with the system, and then
 * InitWithCXC stores the device before anything else. That order matters because InitTableData,
 * InitTableAlarm and RefreshSlow all read _snmpCxcForDcSystem. RefreshSlow does nothing until that
 * store has happened. After the store, each slow refresh updates the device and marks the system
 * present.
 */
using ZalmeMex.SnmpDevices;
using System.Windows.Forms;

using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;


namespace ZalmeMex.EquipmentProxy
{
    public class ProxyDCSystemCXC: ProxyDCSystem
    {
        /// <summary>
        /// This stays null until InitWithCXC runs. RefreshSlow checks it for that reason, and the
        /// table builders dereference it without a check.
        /// </summary>
        private SnmpDeviceCXCForDCSystem _snmpCxcForDcSystem;
        public DCSystem DcSystem;
        

        #region ED

        /// <summary>
        /// Only bus voltage and battery current are kept in fields, because their record lengths
        /// are changed after construction.
        /// </summary>
        ElementData _edBusVoltage;
        ElementData _edBatteryCurrent;

        #endregion

        /// <summary>
        /// The system goes both to the base class and to DcSystem. The device link, the alarm table
        /// and the presence flag use DcSystem.
        /// </summary>
        public ProxyDCSystemCXC(DCSystem dcsystem)
            : base(dcsystem)
        {
            DcSystem = dcsystem;
        }



        /// <summary>
        /// The device is stored first so that any table builder running during InitTableAll can
        /// read its entries. The method always returns true.
        /// </summary>
        public bool InitWithCXC(SnmpDeviceCXCForDCSystem snmpCxcForDcSystem)
        {
            _snmpCxcForDcSystem = snmpCxcForDcSystem;


            MyDCSystem.InitTableAll();

            // Logs a major cold-start event on the bound equipment once monitoring by the device
            // begins.
            BindedEqu.AddEvent(new ElementEvent(BindedEqu.GetUniqueEventId(), "CXC System Is Now Monitored", SomeEnum.SeverityType.Major, SomeEnum.EventType.ColdStart));

            // This back-links the device to this system.
            snmpCxcForDcSystem.EquipmentSimpleLink = DcSystem;

            return true;
        }


   
       

        public override void InitTableDescription()
        {
            
            // The description table only references the standard equipment description with
            // arguments 1 and 2. It adds no fields of its own.
            MyDCSystem.AddStandardEquipmentDescriptionReference(1, 2);

        }




        /// <summary>
        /// Each item gets a numeric id and a group name and reads its value from a device entry.
        /// The ids are 11 and 61 for bus voltage and battery current, 71 to 79 for rectifier totals
        /// and counts, and 81 to 83 for the per-phase AC averages. Only the first two items are
        /// created with true as the eighth argument.
        /// </summary>
        public override void InitTableData()
        {

            _edBusVoltage = new ElementData(
              BindedEqu
              , 11
              , "Bus Voltage"
              , "General"
              , ""
              , SomeEnum.Unit.Volt
              , _snmpCxcForDcSystem.EntVBat
              , true
              , ""
              );

            // The arguments are 120, 1440 (60 × 24), 48 (2 × 24) and 366. The same lengths are
            // applied to battery current below.
            _edBusVoltage.TheElementDataRecord.ReInitLength(120, 60*24, 2*24, 366);


            _edBatteryCurrent = new ElementData(
             BindedEqu
             , 61
             , "Battery Input Current"
             , "Battery"
             , ""
             , SomeEnum.Unit.Ampere
             , _snmpCxcForDcSystem.EntIbat
             , true
             , "Measurement of the battery input current. A negative value means that the battery is discharging"
             );

            _edBatteryCurrent.TheElementDataRecord.ReInitLength(120, 60*24, 2*24, 366);


            // This item and the ones after it are not kept in a field, so their record lengths
            // stay at the ElementData defaults.
            new ElementData(
              BindedEqu
              , 71
              , "Total Rectifier Current"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.Ampere
              , _snmpCxcForDcSystem.RectTotalRectifierCurrent
              , false
              , ""
              );

            new ElementData(
              BindedEqu
              , 72
              , "Rectifier Average DC Voltage"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.Volt
              , _snmpCxcForDcSystem.RectAvgDCVoltage
              , false
              , ""
              );

            new ElementData(
              BindedEqu
              , 73
              , "Rectifier Average AC Voltage"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.Volt
              , _snmpCxcForDcSystem.RectAvgACVoltage
              , false
              , ""
              );

            new ElementData(
              BindedEqu
              , 74
              , "Number Of Acquired Rectifiers"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.None
              , _snmpCxcForDcSystem.RectNbrAcquiredRectifiers
              , false
              , ""
              );

            new ElementData(
              BindedEqu
              , 75
              , "Number Of Failed Rectifiers"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.None
              , _snmpCxcForDcSystem.RectNbrFailedRectifiers
              , false
              , ""
              );

            new ElementData(
              BindedEqu
              , 76
              , "Number Of Minor Alarm Rectifiers"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.None
              , _snmpCxcForDcSystem.RectNbrMinorAlarmRectifiers
              , false
              , ""
              );

            new ElementData(
              BindedEqu
              , 77
              , "Number Of Com Lost Rectifiers"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.None
              , _snmpCxcForDcSystem.RectNbrComLostRectifiers
              , false
              , ""
              );

            new ElementData(
              BindedEqu
              , 78
              , "Number Of ACFailed Rectifiers"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.None
              , _snmpCxcForDcSystem.RectNbrACFailedRectifiers
              , false
              , ""
              );

            new ElementData(
              BindedEqu
              , 79
              , "Number Of Rect Out Of Tolerance"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.None
              , _snmpCxcForDcSystem.RectNbrOutOfTolerance
              , false
              , ""
              );


            new ElementData(
              BindedEqu
              , 81
              , "Average AC Voltage Phase R"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.Volt
              , _snmpCxcForDcSystem.RectAvgACPhaseR
              , false
              , ""
              );


            new ElementData(
              BindedEqu
              , 82
              , "Average AC Voltage Phase S"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.Volt
              , _snmpCxcForDcSystem.RectAvgACPhaseS
              , false
              , ""
              );


            new ElementData(
              BindedEqu
              , 83
              , "Average AC Voltage Phase T"
              , "Rectifiers"
              , ""
              , SomeEnum.Unit.Volt
              , _snmpCxcForDcSystem.RectAvgACPhaseT
              , false
              , ""
              );


        }







        public override void InitTableAlarm()
        {
            // The alarm table is built entirely by the device, which is handed DcSystem.
            _snmpCxcForDcSystem.AddToAlarmTableDcSystemRelated(DcSystem);
        }



        public void RefreshAlarmName()
        {
            
        }



        public override void RefreshSlow()
        {
            // This guard skips refreshes that arrive before InitWithCXC has stored the device.
            if (_snmpCxcForDcSystem == null)
                return;

            _snmpCxcForDcSystem.RefreshSlow();


            // Presence is set after the device refresh completes, so a refresh that throws leaves
            // the flag unchanged.
            DcSystem.Present = true;
        }



    }
}
