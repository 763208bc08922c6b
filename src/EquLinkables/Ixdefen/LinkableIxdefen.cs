/*
 * Adapts Ixdefen equipment to the element framework. GalrotecInfo gathers the extension cards
 * registered on the site under keys 1, 2, 3 and 101. The linkable classes each build a set of
 * ElementData, ElementDescription, ElementAlarm and ElementConfig objects in InitWithoutIdShifts,
 * passing themselves as owner together with a per-kind index. The framework then reads or writes
 * values through the getter and setter delegates handed to those elements: shunt current derived
 * from a raw reading and a configurable rating, LPS36 module measurements and fault bits, and
 * CANopen product identification.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
 
using ZalmeMex.Elements;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;
using SomeEnum=ZalmeMex.Elements.SomeEnum;
using SomeFunctions = ZalmeMex.Elements.SomeFunctions;

namespace ZalmeMex.EquLinkables.Ixdefen
{
    /// <summary>
    /// Resolves optional hardware once from the site's sensor and actuator dictionary; any field
    /// whose key or node type is absent stays null, so callers must null-check them.
    /// </summary>
    public class GalrotecInfo
    {
        public NodeExtensionAdioSp0151 Sp151;
        public NodeExtensionAdioSp0151 Sp1512;
        public SensorsAndActuators Sa101;
        public NodeExtensionAdio7 Adio7;
        public ProxySite ProxySite;
        /// <summary>
        /// Maps ids 1 to 6 to the first card's receivers and 7 to 12 to the second's, zero-based.
        /// For example, id 9 gives Sp1512.CvsGalrotec[2]. The result is null when the id is outside
        /// 1..12, the card is missing, or the card does not hold exactly six receivers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableTcGalrotec GetTcWithId(int id)
        {
            // Rejects ids outside 1..12 before any card lookup, so zero and negative ids return
            // null at once.
            if (id < 1 || id > 12) return null;
            if (Sp151 != null && id <= 6 && Sp151.CvsGalrotec.Count == 6) return Sp151.CvsGalrotec[id - 1];
            if (Sp1512 != null && id > 6 && id <= 12 && Sp1512.CvsGalrotec.Count == 6) return Sp1512.CvsGalrotec[id - 7];
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GalrotecInfo(CompasGlobals cg)
        {
            ProxySite = cg.Site.ProxyS;
            // Keys 1 and 2 are read with an 'as' cast, so a node of another type leaves Sp151 or
            // Sp1512 null rather than throwing.
            if (cg.Site.DicoOfSensorsAndActuators.ContainsKey(1))
            {
                SensorsAndActuators sa = cg.Site.DicoOfSensorsAndActuators[1];
                if (sa.ProxySA != null)
                {
                    ProxySensorsAndActuators p = cg.Site.DicoOfSensorsAndActuators[1].ProxySA;
                    if (p != null)
                    {
                        Sp151 = p.MyExtNode as NodeExtensionAdioSp0151;
                    }
                }
            }
            if (cg.Site.DicoOfSensorsAndActuators.ContainsKey(2))
            {
                SensorsAndActuators sa = cg.Site.DicoOfSensorsAndActuators[2];
                if (sa.ProxySA != null)
                {
                    ProxySensorsAndActuators p = cg.Site.DicoOfSensorsAndActuators[2].ProxySA;
                    if (p != null)
                    {
                        Sp1512 = p.MyExtNode as NodeExtensionAdioSp0151;
                    }
                }
            }
            if (cg.Site.DicoOfSensorsAndActuators.ContainsKey(3))
            {
                SensorsAndActuators sa = cg.Site.DicoOfSensorsAndActuators[3];
                // The type test runs before the cast, so Adio7 is only assigned when the node
                // really is a NodeExtensionAdio7.
                if (sa.ProxySA != null && sa.ProxySA.MyExtNode is NodeExtensionAdio7)
                {
                    Adio7 = sa.ProxySA.MyExtNode as NodeExtensionAdio7;
                }
            }
            if (cg.Site.DicoOfSensorsAndActuators.ContainsKey(101))
            {
                SensorsAndActuators sa = cg.Site.DicoOfSensorsAndActuators[101];
                // Sa101 is kept only when its table holds both entries 11 and 12; with just one of
                // them the field stays null.
                if (sa.TableData.Contains(11) && sa.TableData.Contains(12))
                {
                    Sa101 = sa;
                }
            }
        }

    }

    /// <summary>
    /// Exposes one current sensor: a raw shunt reading scaled to amperes by a rating configured for
    /// a 60 mV drop.
    /// </summary>
    public class LinkableShunt : LinkableCollectionWithDifferentStartId
    {
        readonly uint id;
        readonly IEntryFloat shuntPointer;
        /// <summary>
        /// Starts at zero, so the measurement reads 0 until a rating is set through SetShuntRating.
        /// </summary>
        private float shuntRatingAt60mV;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableShunt(uint id, IEntryFloat shuntPointer)
            : base(CStr.Sensact.CurrentSensors, StrPtrWithParams.New(CStr.Sensact.ShuntX, id))
        {
            this.id = id;
            this.shuntPointer = shuntPointer;
        }

        public float ShuntRatingAt60mV
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return shuntRatingAt60mV; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // Data and config both use index 0; they are different element kinds and share one
            // label id.
            new ElementData(this, 0, StrPtrWithParams.New(CStr.Sensact.ShuntX, id),
                CStr.Sensact.CurrentSensors, Subgroup, SomeEnum.Unit.Ampere, GetShuntMeasurement, GetShuntMeasurementAsObject,
                RecordMode.EnabledByDefault,
                    string.Format(CultureInfo.InvariantCulture, "Shunt Measurement {0}", id)
                    );

            new ElementConfig(this, 0, StrPtrWithParams.New(CStr.DcSyst.ShuntXRatingAt60mV, id),
                CStr.Sensact.CurrentSensors, Subgroup, SomeEnum.Unit.Ampere, GetShuntRating, SetShuntRating,
                string.Format(CultureInfo.InvariantCulture, "The rating of the shunt {0} at 60mV.", id),
                string.Empty
                );

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetShuntMeasurement()
        {
            // Scales linearly with the rating at 60 mV; for example, a reading of 30 with a rating
            // of 500 gives 30 * 500 / 60 = 250, shown as "250.00".
            return (shuntPointer.Value * shuntRatingAt60mV/60f).ToString("F2");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetShuntMeasurementAsObject()
        {
            // Same formula as GetShuntMeasurement but unrounded, for consumers that need the
            // number rather than text.
            return (shuntPointer.Value * shuntRatingAt60mV / 60f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetShuntRating()
        {
            return shuntRatingAt60mV.ToString(CompasStaticVars.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetShuntRating(string value)
        {
            // Passes 0 and 100000 as the bounds for the parsed rating; a false result from the
            // helper maps to BadArgument.
            return SomeFunctions.TryParseAndWriteFloat(value, ref shuntRatingAt60mV, 0, 100000)
                       ? SomeEnum.SetValueCode.Ok
                       : SomeEnum.SetValueCode.BadArgument;
        }

    }

    /// <summary>
    /// Exposes one LPS36 up-converter module: identification, input and temperature readings, four
    /// output slots, alarms decoded from the general fault word, and the rack-to-site setting.
    /// </summary>
    public class LinkableLps36 : LinkableCollectionWithSameStartId
    {
        public uint Id;

        public NodeLps36 NodeLps;

        private ProxyUpConverterSystemLps36 _proxLps;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableLps36(uint id,IStrPtr group, IStrPtr subgroup, NodeLps36 node, ProxyUpConverterSystemLps36 proxLps)
            : base(group, subgroup)
        {
            Id = id;
            NodeLps = node;
            _proxLps = proxLps;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SlotInFault()
        {
            // Any nonzero bit in the general fault word counts as a fault, so this also holds
            // whenever either alarm below is set.
            return NodeLps.OdFaultGeneral.Value != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SlotInMajorAlarm()
        {
            // Bit 0x10 of the general fault word marks a major alarm; for example, 0x30 sets both
            // the major and the minor alarm.
            return ((NodeLps.OdFaultGeneral.Value & 0x10) == 0x10);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SlotInMinorAlarm()
        {
            // Bit 0x20 of the general fault word marks a minor alarm, independent of bit 0x10.
            return (((NodeLps.OdFaultGeneral.Value & 0x20) == 0x20));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            new ElementDescription(this, 0, StrPtrWithParams.New(CStr._Remote.ModuleXDeviceName, Id), Group, Subgroup, GetManufacturerDeviceName, null,
                    "The product name");

            new ElementDescription(this, 1, StrPtrWithParams.New(CStr._Remote.ModuleXSerialNumber, Id), Group, Subgroup, GetSerialNumber, null,
                    "The Serial Number");

            new ElementDescription(this, 2, StrPtrWithParams.New(CStr._Remote.ModuleXVersion, Id), Group, Subgroup, GetVersion, null,
                    "The Version");

            new ElementData(this, 0, StrPtrWithParams.New(CStr._Remote.ModuleXInputVoltage, Id), SomeEnum.Unit.Volt,
                NodeLps.InputVoltage, RecordMode.DisabledByDefault, "");
            new ElementData(this, 1, StrPtrWithParams.New(CStr._Remote.ModuleXAmbiantTemperature, Id), SomeEnum.Unit.DegreeCelcius,
                NodeLps.AmbiantTemperature, RecordMode.DisabledByDefault, "");
            new ElementData(this, 2, StrPtrWithParams.New(CStr._Remote.ModuleXHeatSinkTemperature, Id), SomeEnum.Unit.DegreeCelcius,
                NodeLps.HeatsinkTemperature, RecordMode.DisabledByDefault, "");

            // Index 5 keeps the module status clear of indices 0 to 2 above and of the slot range
            // 10 to 42 built below.
            new ElementData(this, 5, StrPtrWithParams.New(CStr._Remote.SlotXStatus, Id),
                SomeEnum.Unit.None, GetStatus, GetStatusObj, RecordMode.DisabledByDefault, "");
            // Builds slots 1 to 4; slot i uses indices 10*i, 10*i+1 and 10*i+2, so slot 3 uses 30,
            // 31 and 32, while j = i - 1 picks the zero-based entry in the node's arrays.
            for (uint i = 1; i < 5; i++)
            {
                // Copies made inside the loop body are fresh for each pass, so the status lambdas
                // read their own channel; capturing i itself would see its final value 5 when they
                // run.
                uint i1 = i;
                uint j = i - 1;
                uint k = 10 * i;
                new ElementData(this, k, StrPtrWithParams.New(CStr._Remote.ModuleXSlotYOutputVoltage, Id, i1),

                               SomeEnum.Unit.Volt, NodeLps.OutputVoltages[j], RecordMode.DisabledByDefault, "");

                new ElementData(this, k + 1, StrPtrWithParams.New(CStr._Remote.ModuleXSlotYOutputCurrent, Id, i1),

                               SomeEnum.Unit.mAmpere, NodeLps.OutputCurrents[j], RecordMode.DisabledByDefault, "");

                // Both delegates read OdChannelFault when called, giving a converted text form and
                // the raw value of the same channel fault.
                new ElementData(this, k + 2, StrPtrWithParams.New(CStr._Remote.ModuleXSlotYStatus, Id, i1),
                    SomeEnum.Unit.None, () => NodeLps.ConvertChannelStatus(NodeLps.OdChannelFault[j].Value),
                    () => NodeLps.OdChannelFault[j].Value, RecordMode.DisabledByDefault, "");

            }

            // Alarm delegates are the public slot checks above, so the alarms and any external
            // callers evaluate the same bits.
            new ElementAlarm(this, 0, StrPtrWithParams.New(CStr._Remote.SlotXMajorAlarm, Id), SomeEnum.SeverityType.Major,
                             0, SlotInMajorAlarm, "Slot " + Id + " is in major alarm");

            new ElementAlarm(this, 1, StrPtrWithParams.New(CStr._Remote.SlotXMinorAlarm, Id), SomeEnum.SeverityType.Minor,
                             0, SlotInMinorAlarm, "Slot " + Id + " is in minor alarm");

            // The same SlotX label is used as the name and as the subgroup, under the shared Slots
            // group.
            new ElementConfig(this, 0, StrPtrWithParams.New(CStr._Remote.SlotX, Id), CStr._Remote.Slots,
                               StrPtrWithParams.New(CStr._Remote.SlotX, Id),
                               SomeEnum.Unit.None, GetSite, SetSite, "", ""
                               );

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetManufacturerDeviceName()
        {
            return NodeLps.OdManufacturerDeviceName.GetEntryAsString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSerialNumber()
        {
            return NodeLps.TextSerialNumber.GetEntryAsString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetVersion()
        {
            return NodeLps.OdManufacturerSoftwareVersion.GetEntryAsString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetStatus()
        {
            // Text form of the same general fault word that GetStatusObj returns raw.
            return NodeLps.ConvertSlotStatus(NodeLps.OdFaultGeneral.Value); 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetStatusObj()
        {
            return NodeLps.OdFaultGeneral.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSite()
        {
            // Converts the one-based Id to a zero-based rack index, so Id 1 reads entry 0 of the
            // rack-site relation.
            return _proxLps.RackSiteRelationGetString((int)Id - 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetSite(string value)
        {
            // Uses the same zero-based index as GetSite; a false result from the proxy maps to
            // BadArgument.
            return _proxLps.RackSiteRelationSetString((int)Id - 1, value) ?
                SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument;
        }

    }

    /// <summary>
    /// Publishes the standard identification of a CANopen node under the product-info group with no
    /// subgroup.
    /// </summary>
    public class LinkableIxdefenStdCanOpenNodeDesc : LinkableCollectionWithDifferentStartId
    {
        private CanOpenNode _node;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableIxdefenStdCanOpenNodeDesc(CanOpenNode node)
            : base(CStr.Gen.ProductInfo, CStr.Gen.Empty)
        {
            _node = node;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // Lambdas read the node's properties each time an element is queried rather than
            // copying them at build time.
            new ElementDescription(this, 0, CStr.Gen.ProductName, () => _node.ProductName, "The commercial name of the extension card.");
            new ElementDescription(this, 1, CStr.Gen.HardwareReference, () => _node.HwInfo, "The hardware refence");
            // The hardware revision passes the object-dictionary entry itself instead of a getter
            // delegate.
            new ElementDescription(this, 2, CStr.Gen.HardwareRevision, _node.TheObjDictStdIxdefenEntry.OdHwRev, "The hardware revision");
            new ElementDescription(this, 3, CStr.Gen.SoftwareReference, () => _node.SwInfo, "The software reference");
            // Indices 4 and 6 are not used here, so serial number and date sit at 5 and 7.
            new ElementDescription(this, 5, CStr.Gen.SerialNumber, () => _node.SerialNumber, "The serial number.");
            new ElementDescription(this, 7, CStr.Gen.ManufacturingDate, () => _node.MfgDate, "The production date.");
        }

    }
}
