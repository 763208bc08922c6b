/*
 * Handles the Cydazo protocol on the CAN bus. It registers as a processor on the last extended CAN
 * manager, accepts frames by their id prefix, and keeps each known module in two tables, one keyed
 * by decoded serial and one by index. A register frame creates a module once and hands it to the
 * device inventory, and every register frame triggers a login reply. A status frame is routed by
 * the index in its id. Outgoing frames, including the voltage setpoint, all go to the first
 * physical CAN channel.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Abstractions;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Feature;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Cydazo
{
    public class CydazoMgr : CompasFeature, IProcessCanMessage
    {
        /// <summary>
        /// Set on the first accepted Cydazo frame and not cleared in this class.
        /// </summary>
        public bool Discovered;
        public Dictionary<ulong, CanCydazoModule> DicoSerialModule;
        public Dictionary<uint, CanCydazoModule> DicoIdModule;

        public override string FeatureDescription()
        {
            return "Applicative protocol layer for Cydazo modules";
        }
        public CydazoMgr(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "Cydazo", null)
        {
            DicoSerialModule = new Dictionary<ulong, CanCydazoModule>();
            DicoIdModule = new Dictionary<uint, CanCydazoModule>();

            InitLogger("Cydazo", 200);
        }
        protected override void InitFeature()
        {
            // With no extended CAN manager nothing is registered and no frame reaches
            // ProcessCanMsg.
            if (CompasGlobals.CanExtendedMgr.Count == 0)
                return;

            int i = CompasGlobals.CanExtendedMgr.Count - 1;

            CompasGlobals.CanExtendedMgr[i].RegisterProcessor(this);
        }

        /// <summary>
        /// Feeds two fixed frames through ProcessCanMsg as if they had been received.
        /// </summary>
        public void Test()
        {
            CanMsg m = CanMsg.CreateFactory();
            //id = 83887715
            m.Id = 83887715;
            m.Data = new byte[] { 0x1b, 0x18, 0x34, 0x71, 0, 0x86, 0x63, 0};
            ProcessCanMsg(m);

            m = CanMsg.CreateFactory();
            m.Id = 83969024;
            m.Data = new byte[] { 0x18, 0x34, 0x71, 0, 0x86, 0x65, 3, 0 };
            ProcessCanMsg(m);
        }

        public void SendCanMsg(CanMsg msg)
        {
            CompasGlobals.PhysicalCANChannels[0].AddToSendMessageQueueIfNotExist(msg, false);
        }

        /// <summary>
        /// Returns the smallest positive index not yet in DicoIdModule; with 1, 2 and 4 taken it
        /// returns 3.
        /// </summary>
        private uint GetEquipmentId()
        {
            uint i = 1;
            while(DicoIdModule.ContainsKey(i)==true)
                i++;
            return i;
        }
        /// <summary>
        /// Returns true for every frame whose id carries the Cydazo prefix, whether or not its type
        /// and variant are handled, and false for all others.
        /// </summary>
        public bool ProcessCanMsg(CanMsg msg)
        {
            if (IsCydazoMsg(msg) == false)
                return false;

            Discovered = true;

            CydazoId eid = new CydazoId(msg.Id);

            if (eid.UintMsgType == 1) //Rect response
            {
                if (eid.UintMsgVariantType == 1) //register
                {
                    UInt64 serial = 0;
                    // Reads the serial as seven binary-coded-decimal bytes of two digits each;
                    // Data[7] is not used. Bytes 0x12 then 0x34 give 12, then 12*100+34 = 1234.
                    for (int i = 0; i <= 6; i++ )
                    {
                        serial = serial * 100 + (ulong)((msg.Data[i] >> 4) * 10 + (msg.Data[i] & 0x0f));
                    }

                    if (DicoSerialModule.ContainsKey(serial) == false)
                    {
                        uint id;
                        // Keeps the index proposed in the frame when it is non-zero and free,
                        // otherwise takes the lowest free one, so no two modules share an index.
                        if (eid.CurrentId != 0 && DicoIdModule.ContainsKey(eid.CurrentId) == false)
                            id = eid.CurrentId;
                        else
                            id = GetEquipmentId();
                            
                        CanCydazoModule rect = new CanCydazoModule(this, serial, id, msg.Data);

                        DicoSerialModule.Add(serial, rect);
                        DicoIdModule.Add(rect.Info.Index, rect);

                        CompasGlobals.Devices.ManageNewDevice(rect);
                        
                        
                    }

                    Logger.Debug("Login Request: " + serial);
                    // Login is answered on every register frame, including repeats from a module
                    // already known.
                    DicoSerialModule[serial].ProcessLogin();
                }
                else if (eid.UintMsgVariantType == 0) //General status
                {
                    Logger.Debug("Rectifier Status: " + msg.ToString());

                    // Status from an index with no registered module is dropped.
                    if (DicoIdModule.ContainsKey(eid.CurrentId)==true)
                        DicoIdModule[eid.CurrentId].ProcessStatus(eid, msg);
                }
            }
            else if (eid.UintMsgType == 2) //Rect commands
            {
                if (eid.UintMsgVariantType == 15) //registered alarms
                {
                    Logger.Debug("Inquire alarms response: " + msg.ToString());
                }
            }

            return true;
        }

        public bool IsCydazoMsg(CanMsg msg)
        {
            uint prio = msg.Id >> 24;
            if (prio != 0x5)
                return false;

            return true;
        }

        public void SendVoltage(float voltage, float voltageVeasured, float ovp)
        {
            CanMsg m = CanMsg.CreateFactory();

            m.MsgType = CanMsg.MsgtypeExtended;
            m.Id = CydazoId.GetId(0xff, 1, 0, 1);
            m.Length = 8;

            // Values go out as little-endian tenths, truncated: 53.5 V becomes 535, so
            // Data[4]=0x17 and Data[5]=0x02, and an ovp of 400 becomes 4000. The id uses index
            // 0xff, type 1, variant 0 and data0 1.
            uint volt = (uint)(voltage * 10);
            uint ovp1 = (uint)(ovp * 10);
            
            uint voltmeasured = (uint)(voltageVeasured*10);

            m.Data[0] = 0xff;
            m.Data[1] = 0xff;
            m.Data[2] = (byte)(voltmeasured & 0xff);
            m.Data[3] = (byte)(voltmeasured >> 8);
            m.Data[4] = (byte)(volt & 0xff);
            m.Data[5] = (byte)(volt >> 8);
            m.Data[6] = (byte)(ovp1 & 0xff);
            m.Data[7] = (byte)(ovp1 >> 8);

            SendCanMsg(m);

            Logger.Debug("Voltage Control: " + m);
        }
    }
}
