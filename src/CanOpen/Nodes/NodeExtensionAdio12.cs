/*
 * Wraps a CANopen extension node with eight relay outputs, eight shunt current inputs, two
 * temperatures, four voltages and eight digital pulse counters. The constructor creates the
 * object-dictionary entries and shunt linkables; BindWithSensorsAndActuators creates the relay
 * linkables and registers data, config and control elements on the equipment. RefreshSlow then
 * pushes shunt ratings and packs relay states into bit vectors for the output entries. The default
 * output vector lives in _gpoVectorDefault and is read and written as "0b..." text through a
 * config element.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen;
using ZalmeMex.Elements;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.ElementFact;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CanOpen.Nodes
{
    using CStr = ZalmeMex.Strings.CStr;
    public class NodeExtensionAdio12 : CanOpenNode
    {
        /// <summary>
        /// Output bit vectors: live relay states, the stored default vector, and relays energized
        /// by default; bit i belongs to relay i+1.
        /// </summary>
        public OdEntUInt OdGpoDefault;
        public OdEntUInt OdGpoEnergizedByDefault;
        public OdEntUInt OdGpo;

        public OdEntFloat[] OdTemp;
        public OdEntFloat[] OdVoltageX;
        public OdEntFloat[] OdShunt;
        /// <summary>
        /// Per-shunt maximum current entries, kept in step with each shunt's ShuntRatingAt60mV by
        /// RefreshSlow.
        /// </summary>
        public OdEntFloat[] CoConfConfShuntCurrentMax;

        public LinkableShunt[] LinkableShunts;
        public LinkableOutputRelay[] LinkableOutputRelays;

        public OdEntUInt[] OdDigCounter;

        /// <summary>
        /// Starts at 255, all eight output bits set; written to OdGpoDefault on every RefreshSlow
        /// pass where the equipment link exists.
        /// </summary>
        private uint _gpoVectorDefault;

        /// <summary>
        /// Needs a node id above 110 as well as matching product software.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.MyNodeId > 110 &&
                   anode.IsMatchingSoftwareOfProduct(PellaNors.Adio12);
        }

        /// <summary>
        /// Allocates eight null slots each; the constructor fills the shunts and
        /// BindWithSensorsAndActuators the relays. Calling it again replaces both arrays and drops
        /// existing linkables.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void SetAsNew()
        {
            LinkableShunts = new LinkableShunt[8];
            LinkableOutputRelays = new LinkableOutputRelay[8];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeExtensionAdio12(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
            OdTemp = new OdEntFloat[2];
            OdVoltageX = new OdEntFloat[4];
            OdShunt = new OdEntFloat[8];
            CoConfConfShuntCurrentMax = new OdEntFloat[8];
            OdDigCounter = new OdEntUInt[8];
            _gpoVectorDefault = 255;

            // Must come before the final loop, which stores into LinkableShunts.
            SetAsNew();

            NodeFullyCreated = true;
            MyCanOpenNodeType = CanOpenNodeType.Extensions;

            OdGpo = new OdEntUInt(this, "DO", 0x6201, 0x01, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            OdGpoDefault = new OdEntUInt(this, "DODef", 0x2020, 11, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            OdGpoEnergizedByDefault = new OdEntUInt(this, "DOEnDef", 0x2020, 12, 1, 10000, SomeDelegates.OdUIntDelegateNothing);

            for (int i = 0; i < OdTemp.Length; i++)
            {
                OdTemp[i] = new OdEntFloat(this, "T" + i + 1, 0x6400, (byte)(1 + i), 2, 5000, SomeDelegates.FloatFromSint16DivBy10);
            }
            for (int i = 0; i < OdShunt.Length; i++)
            {
                OdShunt[i] = new OdEntFloat(this, "C" + i + 1, 0x6401, (byte)(1 + i), 2, 800, SomeDelegates.FloatFromSint16DivBy10);
                CoConfConfShuntCurrentMax[i] = new OdEntFloat(this, "" + 'C' + i + 1 + "Max", 0x2020, (byte)(1 + i), 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            }
            // Voltages take subindices 9-12 of the same index as the shunts' 1-8.
            for (int i = 0; i < OdVoltageX.Length; i++)
            {
                OdVoltageX[i] = new OdEntFloat(this, "V" + i + 1, 0x6401, (byte)(9 + i), 2, 800, SomeDelegates.FloatFromSint16DivBy100);
            }

            for (int i = 0; i < OdDigCounter.Length; i++)
            {
                OdDigCounter[i] = new OdEntUInt(this, "DI" + i + 1 + 'C', 0x6402, (byte)(0x01 + i), 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            }

            // Each shunt linkable is numbered from 1 and reads its current from the matching
            // OdShunt entry.
            for (uint i = 0; i < OdShunt.Length; i++)
            {
                LinkableShunts[i] = new LinkableShunt(i + 1, OdShunt[i]);
            }
        }

        /// <summary>
        /// The shunt loop runs outside the try, so LinkableShunts must be fully populated. Vectors
        /// are built LSB first: relay i adds 2^i, so relays 1 and 3 enabled give 1+4=5. Any
        /// exception in the try, such as from relay slots not yet created by
        /// BindWithSensorsAndActuators, is swallowed and that pass's writes are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
        {
            for (int i = 0; i < LinkableShunts.Length; i++)
            {
                CanOpenNode.CheckAndUpdateIfNecessary(LinkableShunts[i].ShuntRatingAt60mV, CoConfConfShuntCurrentMax[i]);
            }

            uint vector = 0;
            uint defVector = 0;

            try
            {
                if (EquipmentSimpleLink != null)
                {
                    uint power = 1;
                    for (int i = 0; i < LinkableOutputRelays.Length; i++)
                    {
                        if (LinkableOutputRelays[i].EnabledConditionWithPulse)
                        {
                            vector = vector + power;
                        }
                        if (LinkableOutputRelays[i].EnergizedByDefault)
                        {
                            defVector = defVector + power;
                        }

                        power = power * 2;
                    }

                    CanOpenNode.CheckAndUpdateIfNecessary(vector, OdGpo);
                    CanOpenNode.CheckAndUpdateIfNecessary(_gpoVectorDefault, OdGpoDefault);
                    CanOpenNode.CheckAndUpdateIfNecessary(defVector, OdGpoEnergizedByDefault);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Relays 1-8 get ids 121, 123 … 135 (121+2i, same id in all five slots); shunt i links
        /// with 0x47+i and 0x29+i, so shunt 1 uses 0x47 and 0x29.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
        {
            AddMitraStandardDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToConfigTable(equipment);
            AddToControlTable(equipment);

            for (uint i = 0; i < LinkableOutputRelays.Length; i++)
            {
                LinkableOutputRelays[i] = new LinkableOutputRelay(equipment,i+1,CStr.Sensact.Relays);
                uint iBase = 121 + i * 2;
                LinkableOutputRelays[i].InitAndGetCollection(CollectionOfLinkable, iBase, iBase, iBase, iBase, iBase).LinkWithEquipment(equipment);
            }

            for (uint i = 0; i < LinkableShunts.Length; i++)
            {
                if (LinkableShunts[i] != null)
                {
                    LinkableShunts[i].InitAndGetCollection(CollectionOfLinkable, 0, 0, 0x47 + i, 0x29 + i, 0).LinkWithEquipment(equipment);
                }
            }
        }

        /// <summary>
        /// Temperatures get element ids 1-2 and voltages 91-94, each labelled with its 1-based
        /// channel number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToDataTable(Equipment bindedEqu)
        {
            for (uint i = 0; i < OdTemp.Length; i++)
            {
                new ElementData(bindedEqu, 1 + i, StrPtrWithParams.New(CStr.Sensact.TemperatureX, i + 1), CStr.Sensact.TemperatureSensors, StrPtrWithParams.New(CStr.Sensact.TemperatureX, i + 1),
                    SomeEnum.Unit.DegreeCelcius, OdTemp[i], RecordMode.EnabledByDefault,
                    "Temperature Measurement " + (i + 1));
            }

            for (uint i = 0; i < OdVoltageX.Length; i++)
            {
                new ElementData(bindedEqu, 91 + i, StrPtrWithParams.New(CStr.Sensact.VoltageX, 1 + i), CStr.Sensact.VoltageSensors, StrPtrWithParams.New(CStr.Sensact.VoltageX, 1 + i),
                    SomeEnum.Unit.Volt, OdVoltageX[i], RecordMode.EnabledByDefault,
                    "Voltage Measurement " + (i + 1));
            }
        }

        /// <summary>
        /// Formats only the low eight bits, most significant first; e.g. 5 gives "0b00000101" and
        /// higher bits are dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetBinaryVector(uint vector)
        {
            var value = "0b";

            for (int i = 7; i >= 0; i--)
            {
                if ((vector & (1 << i)) == (1 << i))
                {
                    value += "1";
                }
                else
                {
                    value += "0";
                }

            }
            return value;
        }

        /// <summary>
        /// Parses "0b" plus up to 32 binary digits, most significant first; "0b101" gives 5 and
        /// "0b" alone gives 0 and true. A missing prefix, over 32 digits or any other character
        /// returns false, val possibly holding a partial value. Values above 255 are accepted
        /// though the formatter shows only eight bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetBinaryVector(string str, ref uint val)
        {
            val = 0;
            if (!str.StartsWith("0b"))
                return false;

            str = str.Substring(2, str.Length - 2);

            char[] stringAsChar = str.ToCharArray();
            if (str.Length > 32)
                return false;


            for (int i = 0; i < stringAsChar.Length; i++)
            {
                if (i > 0)
                    val = val * 2;


                if (stringAsChar[i] == '1')
                    val = val + 1;
                else if (stringAsChar[i] != '0')
                    return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToConfigTable(Equipment bindedEqu)
        {

            // Shows and sets _gpoVectorDefault as binary text; a new value reaches OdGpoDefault on
            // the next RefreshSlow.
            new ElementConfig(bindedEqu,0x89 , CStr.Sensact.DefaultDigitalOutputBinaryVector, CStr.Sensact.Relays, CStr.Gen.General,
                              SomeEnum.Unit.NoneString,
                              GetString,
                              SetValue_DefaultDigitalOutputBinaryVector,
                              "This configuration is stored inside the module in case of configuration failure", "(0b00000000)");

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToControlTable(Equipment bindedEqu)
        {
            for (uint i = 0; i < OdDigCounter.Length; i++)
            {
                // Counters 1-8 get control ids 0x65-0x6C, each passing the same entry twice.
                bindedEqu.Add(EfControl.SetPulseCounterX(0x65 + i, i + 1, OdDigCounter[i], OdDigCounter[i]));
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetString()
        {

            return GetBinaryVector(_gpoVectorDefault);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetValue_DefaultDigitalOutputBinaryVector(string value)
        {
            uint stub = 0;

            // Only a successful parse replaces _gpoVectorDefault, so a partial value is never
            // stored.
            if (GetBinaryVector(value, ref stub))
            {
                _gpoVectorDefault = stub;

                return SomeEnum.SetValueCode.Ok;
            }

            return SomeEnum.SetValueCode.BadArgument;
        }

    }
}
