/*
 * Binds one Rectifier equipment to one Cydazo module. The constructor stores the pair, points the
 * module's EquipmentSimpleLink back at the rectifier and initialises the rectifier's tables. The
 * data table publishes the module's own output current, output voltage, input voltage and output
 * temperature entries, which CanCydazoModule.ProcessStatus updates.
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Strings;
using ZalmeMex.Equipments;
using ZalmeMex.Devices.CanOpen.Telletia;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Features.Cydazo
{
    public class ProxyRectifierCydazo: ProxyEquipment
    {
        public CanCydazoModule MyCANRectifier;
        private readonly CordexBooleanSettings _cordexBooleanSettings = new CordexBooleanSettings();
        private Rectifier _myRectifier;


        private ProxyDcSystemCordex ProxyDcCor
        {
            get { return _myRectifier.MyDCSystem.Proxy as ProxyDcSystemCordex; }
        }

        private ProxyRectifierCydazo(Rectifier rect, CanCydazoModule module)
            : base(rect)
        {
            _myRectifier = rect;
            MyCANRectifier = module;
            // Gives the module a link back to the rectifier it now feeds, completing the two-way
            // binding.
            module.EquipmentSimpleLink = rect;

            _cordexBooleanSettings.BooleanSettings = 32;
            BindedEqu.InitTableAll();
        }

        public static ProxyRectifierCydazo BindWithRectifier(Rectifier rect, CanCydazoModule module)
        {
            return new ProxyRectifierCydazo(rect, module);
        }

        /// <summary>
        /// Returns "SN" followed by the decimal serial, or an empty string without a module.
        /// </summary>
        public override string MyShortDescription()
        {
            if (MyCANRectifier != null)
            {
                return "SN" + MyCANRectifier.Serial;
            }
            return "";
        }

        /// <summary>
        /// Same serial as the short description but without the prefix, or empty without a module.
        /// </summary>
        public override string DescriptionSerialNumber()
        {
            if (MyCANRectifier != null)
            {
                return MyCANRectifier.Serial.ToString();
            }
            return "";
        }

        public override void InitTableData()
        {
            TableData.Clear();

            ElementData em1 = new ElementData(BindedEqu, 1, CStrGeneric.Current, CStrGeneric.DCOutput, null, Unit.Ampere,
                                             MyCANRectifier.EntOutputCurrent, RecordMode.DisabledByDefault, "");
            // Output current and output voltage are shown on the dashboard by default; input
            // voltage and temperature are not.
            em1.InDashboardDefault = true;

            ElementData em3 = new ElementData(BindedEqu, 3, CStrGeneric.Voltage, CStrGeneric.DCOutput, null, Unit.Volt,
            MyCANRectifier.EntOutputVoltage, RecordMode.DisabledByDefault, "");
            em3.InDashboardDefault = true;

            new ElementData(BindedEqu, 11, CStrGeneric.Voltage, CStrGeneric.ACInput, null, Unit.Volt,
             MyCANRectifier.EntInputVoltage, RecordMode.DisabledByDefault, "The rectifier AC Input voltage (For CAN capable rectifiers)");

            new ElementData(BindedEqu, 12, CStrGeneric.Temperature, CStrGeneric.Converter, null, Unit.DegreeCelsius,
            MyCANRectifier.EntOutputTemperature, RecordMode.DisabledByDefault, "");
        }
    }
}
