/*
 * Exposes one LPS36 power supply node as a slot. Description elements read its identity strings,
 * and data elements read the input voltage, the temperatures, the general fault word and four
 * output channels. Two alarms test bits of the fault word, and a configuration element stores the
 * slot's rack/site relation through the proxy. The lambdas given to the elements read the node
 * each time they are called.
 */
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.EquipmentProxy;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
    public class LinkableLps36 : LinkableCollectionWithSameStartId
    {
        public uint Id;
        public NodeLps36 NodeLps;

        readonly ProxyUpConverterSystemLps36 _proxLps;

        public LinkableLps36(uint id, Features.Strings.IStrPtr group, Features.Strings.IStrPtr subgroup, NodeLps36 node,
                             ProxyUpConverterSystemLps36 proxLps)
            : base(group, subgroup)
        {
            Id = id;
            NodeLps = node;
            _proxLps = proxLps;
        }

        private bool SlotInFault()
        {
            return NodeLps.OdFaultGeneral.Value != 0;
        }

        /// <summary>
        /// Bit 0x10 of the general fault word marks a major alarm and bit 0x20 a minor one. A word
        /// of 0x30 raises both alarms, and a word with only other bits set raises neither.
        /// </summary>
        private bool SlotInMajorAlarm()
        {
            return (NodeLps.OdFaultGeneral.Value & 0x10) == 0x10;
        }

        private bool SlotInMinorAlarm()
        {
            return (NodeLps.OdFaultGeneral.Value & 0x20) == 0x20;
        }

        protected override void InitWithoutIdShifts()
        {
            new ElementDescription(this, 0, CStrGeneric.Model, Group, Subgroup, () => NodeLps.OdManufacturerDeviceName.GetEntryAsString(), null, "The product name");
            new ElementDescription(this, 1, CStrGeneric.SerialNumber, Group, Subgroup, () => NodeLps.TextSerialNumber.GetEntryAsString(), null, "The Serial Number");
            new ElementDescription(this, 2, CStrGeneric.FirmwareVersion, Group, Subgroup, () => NodeLps.OdManufacturerSoftwareVersion.GetEntryAsString(), null, "The Version");

            new ElementData(this, 0, CStrGeneric.InputVoltage, Unit.Volt, NodeLps.InputVoltage, RecordMode.DisabledByDefault, "");
            new ElementData(this, 1, CStrGeneric.AmbientTemperature, Unit.DegreeCelsius, NodeLps.AmbiantTemperature, RecordMode.DisabledByDefault, "");
            new ElementData(this, 2, CStrGeneric.HeatSinkTemperature, Unit.DegreeCelsius, NodeLps.HeatsinkTemperature, RecordMode.DisabledByDefault, "");

            // Status uses id 5 so it stays clear of the per-channel ids, which start at 10. It
            // shows the converted text and keeps the raw fault word as its value.
            new ElementData(this, 5, CStrGeneric.Status, Unit.None, () => NodeLps.ConvertSlotStatus(NodeLps.OdFaultGeneral.Value),
                    () => (NodeLps.OdFaultGeneral.Value),
                            RecordMode.DisabledByDefault, "");

            // Channels 1 to 4 map to array index c = i - 1 and to element ids 10*i, 10*i+1 and
            // 10*i+2, so channel 3 uses index 2 and ids 30, 31 and 32.
            for (uint i = 1; i < 5; i++)
            {
                // The status lambdas capture c, which is declared inside the loop, so each
                // iteration has its own copy. Capturing the loop variable i instead would leave
                // every lambda reading its final value of 5 after the loop, pointing past channel
                // 4.
                var iCopy = i;
                uint c = iCopy - 1;
                uint j = 10 * i;
                new ElementData(this, 0 + j, StrPtrWithParams.New(CStrRemote.ChannelXOutputVoltage, iCopy), Unit.Volt, NodeLps.OutputVoltages[c], RecordMode.DisabledByDefault, "");
                new ElementData(this, 1 + j, StrPtrWithParams.New(CStrRemote.ChannelXOutputCurrent, iCopy), Unit.MilliAmpere, NodeLps.OutputCurrents[c], RecordMode.DisabledByDefault, "");
                new ElementData(this, 2 + j, StrPtrWithParams.New(CStrRemote.ChannelXStatus, iCopy), Unit.None, () => NodeLps.ConvertChannelStatus(NodeLps.OdChannelFault[c].Value), () => (NodeLps.OdChannelFault[c].Value),
                            RecordMode.DisabledByDefault, "");
            }

            new ElementAlarm(this, 0, CStrGeneric.MajorAlarm, SomeEnum.SeverityType.Major, 0, SlotInMajorAlarm, "Slot " + Id + " is in major alarm");
            new ElementAlarm(this, 1, CStrGeneric.MinorAlarm, SomeEnum.SeverityType.Minor, 0, SlotInMinorAlarm, "Slot " + Id + " is in minor alarm");

            new ElementConfig(this, 0, StrPtrWithParams.New(CStrRemote.SlotX, Id), CStrRemote.Slots, StrPtrWithParams.New(CStrRemote.SlotX, Id), Unit.None,
                MyGetSlotRelation, MySetSlotRelation, "", "");
        }


        /// <summary>
        /// The slot Id starts at 1 while the proxy takes an index starting at 0, so slot 1 reads
        /// index 0.
        /// </summary>
        private string MyGetSlotRelation()
        {
            return _proxLps.RackSiteRelationGetString((int)Id - 1);
        }

        private SomeEnum.SetValueCode MySetSlotRelation(string value)
        {
            // The proxy's boolean result becomes Ok or BadArgument.
            return _proxLps.RackSiteRelationSetString((int)Id - 1, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument;
        }
    }
}
