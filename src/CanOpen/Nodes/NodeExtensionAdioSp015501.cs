/*
 * Drives an extension node with 32 digital inputs and eight relays. The constructor creates one
 * digital input entry with a boolean entry per bit, plus three relay output entries.
 * BindWithSensorsAndActuators fills the relay array allocated by SetAsNew and links inputs and
 * relays to an equipment. RefreshSlow then packs relay states into bit vectors and sends them,
 * together with a configurable default vector that starts with all eight bits set.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;

namespace ZalmeMex.CanOpen.Nodes
{
    using CStr = ZalmeMex.Strings.CStr;
    public class NodeExtensionAdioSp015501 : CanOpenNode
    {
        public OdEntUInt OdGpi;
        public OdEntUInt OdGpo;
        public OdEntUInt OdGpoDefault;
        public OdEntUInt OdGpoEnergizedByDefault;
        public LinkableOutputRelay[] LinkableOutputRelays;

        readonly Dictionary<uint, EntBoolDelegate> _digitalInputsEntries;

        /// <summary>
        /// Relay bit vector kept in the module for communication failure; edited through
        /// SetDefaultGpoVector and sent by RefreshSlow.
        /// </summary>
        uint _gpoVectorDefault;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.IsMatchingSoftwareOfProduct(PellaNors.AdioSp015501);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void SetAsNew()
        {
            // Leaves eight null slots, which BindWithSensorsAndActuators replaces with relay
            // objects.
            LinkableOutputRelays = new LinkableOutputRelay[8];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeExtensionAdioSp015501(CompasGlobals compasMonitoringGlobals ,CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals ,localCANOpen, dic)
        {
            _digitalInputsEntries = new Dictionary<uint, EntBoolDelegate>();
            // 0xFF sets all eight relay bits, matching the "(0b11111111)" default shown by the
            // configuration element.
            _gpoVectorDefault = 0xFF;
            SetAsNew();
            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            NodeFullyCreated = true;

            OdGpi = new OdEntUInt(this, "DI", 0x6000, 1, 4, 0x1F4);

            for (uint i = 1; i <= 32; i++)
            {
                uint localI = i;
                // Bits 0 to 31 of one value: input 1 uses mask 1, input 32 uses 1 << 31.
                uint mask = ((uint)1) << (int)(i - 1);
                EntBoolDelegate en = new EntBoolDelegate(this, "DI" + localI, () => (OdGpi.Value & mask) != 0);
                _digitalInputsEntries.Add(i, en);
            }

            OdGpo = new OdEntUInt(this, "DO", 0x6201, 1, 1, 5000);
            OdGpoDefault = new OdEntUInt(this, "DODef", 0x2020, 0xB, 1, 0x2710);
            OdGpoEnergizedByDefault = new OdEntUInt(this, "DOEnDef", 0x2020, 0xC, 1, 0x2710);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
        {
            uint gpoVector = 0;
            // Until binding has filled LinkableOutputRelays its slots are null; the resulting
            // exception is caught below and nothing is sent.
            try
            {
                uint defaultGpoVector = 0;
                uint currentValue = 1;
                // Relay i sets bit i: relays 1 and 3 enabled give gpoVector 0b101 = 5;
                // defaultGpoVector is built the same way from EnergizedByDefault.
                for (int i = 0; i < 8; i++)
                {
                    if (LinkableOutputRelays[i].EnabledConditionWithPulse)
                    {
                        gpoVector += currentValue;
                    }
                    if (LinkableOutputRelays[i].EnergizedByDefault)
                    {
                        defaultGpoVector += currentValue;
                    }
                    currentValue *= 2;
                }
                //send only if value change.
                CheckAndUpdateIfNecessary(gpoVector, OdGpo);
                CheckAndUpdateIfNecessary(_gpoVectorDefault, OdGpoDefault);
                CheckAndUpdateIfNecessary(defaultGpoVector, OdGpoEnergizedByDefault);
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
        {
            AddMitraStandardDescriptionTable(equipment);

            foreach (uint i in _digitalInputsEntries.Keys)
            {
                LinkableDigitalInput lkd = new LinkableDigitalInput(i, CStr.Sensact.DigitalInputs, _digitalInputsEntries[i]);
                // Input 1 gets identifiers 101, 101, 101; input 2 gets 102, 102, 103.
                lkd.InitAndGetCollection(CollectionOfLinkable, 0, (ushort)(100 + i), (ushort)(100 + i), 100 + (i * 2) - 1, 0).LinkWithEquipment(equipment);
            }

            const uint numberOfRelay = 8;
            for (uint i = 0; i < numberOfRelay; i++)
            {
                LinkableOutputRelays[i] = new LinkableOutputRelay(equipment, i + 1, CStr.Sensact.Relays);
                // Relay 1 uses 0x12D, relay 2 uses 0x12F.
                uint idOd = 0x12D + (i * 2);
                LinkableOutputRelays[i].InitAndGetCollection(CollectionOfLinkable, idOd, idOd, idOd, idOd, idOd).LinkWithEquipment(equipment);
            }

            new ElementConfig(equipment, 0xC8, CStr.Sensact.DefaultOutputRelayBinaryVector, CStr.Sensact.Relays, null, SomeEnum.Unit.NoneString,
                GetDefaultGpoVectorString, SetDefaultGpoVector, "This configuration is stored inside the module in case of communication failure", "(0b11111111)");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetDefaultGpoVectorString()
        {
            return NodeExtensionAdio10Mcu.GetBinaryVector(_gpoVectorDefault);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetDefaultGpoVector(string value)
        {
            uint mcuClGpoVector = 0;
            // On a parse failure the stored vector is kept and BadArgument is returned; an
            // accepted value goes out on the next RefreshSlow.
            if (NodeExtensionAdio10Mcu.GetBinaryVector(value, ref mcuClGpoVector))
            {
                _gpoVectorDefault = mcuClGpoVector;
                return SomeEnum.SetValueCode.Ok;
            }

            return SomeEnum.SetValueCode.BadArgument;
        }
    }
}
