/*
 * Emulates a NodeExtensionAdioSp0151 node. Each EmulateValues call uses a running counter to
 * decide which voltage channels get a new reading. It then rebuilds the OdGpi bit map from the
 * channels that read zero and advances the counter.
 */
using System;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    public class EmulatedAdioSp0151 : EmulatedNode
    {
        public NodeExtensionAdioSp0151 MyNode;

        private uint _emulCounter;
        private readonly Random _rand;

        public EmulatedAdioSp0151(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            _rand = new Random();
            _emulCounter = 0;
            MyNode = new NodeExtensionAdioSp0151(compasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));

            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.AdioSp0151);

            // All eight low bits stay set until the first EmulateValues call replaces the map.
            MyNode.OdGpi.EmulValue(0xFF);
        }

        /// <summary>
        /// Any number modulo 1 is 0, so channel 0 changes on every call, channel 1 on every 5th
        /// call and channel 2 on every 10th call. Random.Next(3600) yields 0 to 3599, so a random
        /// reading can itself be 0.
        /// </summary>
        public override void EmulateValues()
        {
            // emul voltage on each channel, at different speed
            if ((_emulCounter % 1 ) == 0)
                MyNode.OdVoltages[0].EmulValue((uint)_rand.Next(3600));

            if ((_emulCounter % 5) == 0)
                MyNode.OdVoltages[1].EmulValue((uint)_rand.Next(3600));

            if ((_emulCounter % 10) == 0)
                MyNode.OdVoltages[2].EmulValue((uint)_rand.Next(3600));
            
            // Multiples of 21 take priority: counter values 0, 21, 42 and 63 give random readings,
            // while 30 and 60 force 0, which sets bit 3 of the map.
            if ((_emulCounter % 21) == 0)
                MyNode.OdVoltages[3].EmulValue((uint)_rand.Next(3600));
            else if ((_emulCounter % 30) == 0)
                MyNode.OdVoltages[3].EmulValue(0);
                
            // Channel 5 reads 800 for counter values 0 through 20 and 2900 from the 22nd call on.
            if (_emulCounter > 20)
                MyNode.OdVoltages[5].EmulValue(2900);
            else
                MyNode.OdVoltages[5].EmulValue(800);

            // compute gpi bit map
            uint gpi = 0;
            for (var i = 0; i < 6; i++)
            {
                // A zero reading sets bit i. Channel 4 is not written here, so its bit follows
                // whatever value that channel already holds.
                if (MyNode.OdVoltages[i].Value == 0)
                    gpi += (uint)(1 << i);
            }
            MyNode.OdGpi.EmulValue(gpi);

            _emulCounter++;
        }
    }
}
