/*
 * Exposes a CANopen node's 64 digital inputs as separate boolean entries built from two 32-bit
 * words. The constructor creates the two word entries and, for each bit, a delegate entry whose
 * read callback masks the current word value. These bit entries are stored by input number 1 to
 * 64. BindWithSensorsAndActuators then wraps each stored entry as a linkable digital input and
 * links it to the equipment.
 */
using System.Collections.Generic;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ZalmeMex.Elements;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Entry;

namespace ZalmeMex.CanOpen.Nodes
{
    using CStr = ZalmeMex.Strings.CStr;
    public class NodeExtensionAdioSp015502 : CanOpenNode
    {
        public OdEntUInt OdGpi01;
        public OdEntUInt OdGpi02;
        /// <summary>
        /// Maps input numbers to bit entries: keys 1 to 32 read OdGpi01 and keys 33 to 64 read
        /// OdGpi02.
        /// </summary>
        private readonly Dictionary<uint, EntBoolDelegate> _digitalInputsEntries;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.IsMatchingSoftwareOfProduct(PellaNors.AdioSp015502);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeExtensionAdioSp015502(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic) :
            base(compasMonitoringGlobals, localCANOpen, dic)
        {
            _digitalInputsEntries = new Dictionary<uint, EntBoolDelegate>();
            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            NodeFullyCreated = true;
            OdGpi01 = new OdEntUInt(this, "DI", 0x6000, 1, 4, 1000, SomeDelegates.OdUIntDelegateNothing);
            OdGpi02 = new OdEntUInt(this, "DI", 0x6000, 2, 4, 1000, SomeDelegates.OdUIntDelegateNothing);
            for (uint i = 1; i <= 32; i++)
            {
                // Selects bit i - 1 of each word: i = 5 gives mask 0x10, which serves input 5 on
                // the first word and input 37 on the second. mask is declared inside the loop
                // body, so each pair of callbacks keeps its own value.
                uint mask = (uint)(1 << ((int)i - 1));
                EntBoolDelegate EntLocal01;
                EntBoolDelegate EntLocal02;
                // The callback reads OdGpi01.Value each time it runs, not at construction. No
                // write callback is supplied.
                EntLocal01 = new EntBoolDelegate(cnd: this, name: "DI" + i, readCallBack: () => (SomeFunctions.ByteToBool((this.OdGpi01.Value & mask))),
                                                 writeCallBack: null);
                _digitalInputsEntries.Add(i, EntLocal01);
                EntLocal02 = new EntBoolDelegate(cnd: this, name: "DI" + (32 + i), readCallBack: () => (SomeFunctions.ByteToBool((this.OdGpi02.Value & mask))),
                                                 writeCallBack: null);
                _digitalInputsEntries.Add((32 + i), EntLocal02);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BindWithSensorsAndActuators(Equipments.SensorsAndActuators equipment)
        {
            AddMitraStandardDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToConfigTable(equipment);
            // Keys are visited in the dictionary's own enumeration order, which this code does not
            // sort.
            foreach (var idx in _digitalInputsEntries.Keys)
            {
                var digInputIo = new LinkableDigitalInput(idx, CStr.Sensact.DigitalInputs, _digitalInputsEntries[idx]);
                // These numbers are derived from the input index: input 1 gets 101, 101 and 102,
                // while input 64 gets 164, 164 and 228.
                digInputIo.InitAndGetCollection(CollectionOfLinkable, 0, 100 + idx, 100 + idx,
                    100 + (idx * 2), 0).LinkWithEquipment(equipment);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToDataTable(Equipments.Equipment bindedEqu)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToConfigTable(Equipments.Equipment bindedEqu)
        {
        }
    }
}
