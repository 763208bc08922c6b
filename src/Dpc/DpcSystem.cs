/*
 * Tracks DPC rectifier and MPPT units seen on a CAN bus and polls them with extended-id frames.
 * DecodeCanOpenMsg sorts each incoming frame by protocol type and source address into a
 * per-address DpcRect. The first time an address appears, it creates that DpcRect and binds it to
 * a Rectifier equipment. RefreshSlow drives the polling. While no unit of a family is known, it
 * resends a fixed discovery request. Otherwise it sends one queued data request per call and
 * refills the queue from the first unit's object dictionary when entries come due. The voltage,
 * locate and on/off methods build command frames, and every outgoing frame is logged, then queued
 * on the first physical CAN channel.
 */
namespace ZalmeMex.Dpc
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Equipments;
    using Monitoring;
    using Can;
    using Collections;
    using Elements;
    using Entry;
    using EquipmentProxy;
    using EquLinkables;
    using Inventory;
    using Features.Inventory;
    using CanMsg = ZalmeMex.Features.CanBus.CanMsg;

    public class DpcSystem : IDevice
    {
        #region  fields

        /// <summary>
        /// Rectifiers keyed by the source address taken from the CAN id. An entry is added the
        /// first time its address is seen and removed by RefreshSlow once it reports MustBeRemoved.
        /// </summary>
        internal readonly Dictionary<byte, DpcRect> _dicoDpcRect;
        /// <summary>
        /// Same scheme as _dicoDpcRect, but the values are DpcRect objects built in Mppt mode. The
        /// keys are separate, so one address can appear in both dictionaries.
        /// </summary>
        internal readonly Dictionary<byte, DpcRect> _dicoDpcMppt;
        private readonly CompasGlobals _compasMonitoringGlobals;
        public bool Discovered;
        /// <summary>
        /// Earliest tick at which either queue may be rebuilt. The rectifier and MPPT rebuilds both
        /// read and advance it, so when one rebuild runs in a RefreshSlow call, the other returns
        /// early until this tick is reached.
        /// </summary>
        private int _globalNextTick;
        /// <summary>
        /// FIFO of object-dictionary entries whose requests are still to be sent. RefreshSlow takes
        /// one from the front per call and refills the list only once it is empty.
        /// </summary>
        private List<DpcOpDataType> EntriesToUpdateRect;
        private List<DpcOpDataType> EntriesToUpdateMppt;
        public ProxyDcSystemDpc ProxyDcSystemDpc;
        /// <summary>
        /// The DPC proxy of the newer generation (Devices.Can.Dpc.ProxyDcSystemRectDpc) sets itself here when it binds.
        /// </summary>
        public Devices.Can.Dpc.ProxyDcSystemRectDpc ProxyDcSystemRectDpc;

        #endregion

        #region enum
        /// <summary>
        /// These ids carry no unit number, unlike the ids built in Locate and SetOnOff. Their
        /// leading hex digits 0x102 and 0x107 are the same values DecodeCanOpenMsg tests for
        /// rectifier and MPPT frames.
        /// </summary>
        private enum ProtocolType
        {
            MRP = 0x1020FFF0,
            MNP = 0x1070FFF0,
        }
        #endregion

        #region constructor

        public DpcSystem(CompasGlobals compasMonitoringGlobals)
        {
            _dicoDpcRect = new Dictionary<byte, DpcRect>();
            _dicoDpcMppt = new Dictionary<byte, DpcRect>();
            // Starting at the current tick makes the first queue rebuild due as soon as a unit is
            // known.
            _globalNextTick = CompasStaticVars.CachedTickCount;
            EntriesToUpdateRect = new List<DpcOpDataType>();
            EntriesToUpdateMppt = new List<DpcOpDataType>();
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }

        #endregion

        #region reception

        public void DecodeCanOpenMsg(CanMsg msg)
        {
            _compasMonitoringGlobals.Debug.DebugStringsCan.AddString(msg, "EXT");
            Discovered = true;
            DpcId currentId = new(msg.Id);
            byte length = msg.Length;
            byte[] data = new byte[length];
            // The payload is copied in reverse, so data[0] takes Data[7]. With Length 8 the whole
            // frame is reversed. With Length 4, data holds Data[7], Data[6], Data[5], Data[4], so
            // the tail of the frame is kept.
            for (int idx = 0; idx < length; idx++)
                data[idx] = msg.Data[(7 - idx)];
            if (currentId.Prtcltyp == 0x102)
            {
                // Source addresses 240 and above are ignored, so rectifier equipment numbers run
                // from 1 to 240.
                if ((byte)currentId.SrcAddr < 240) //0xf0
                {
                    // The equipment number is SrcAddr + 1, so address 0 becomes rectifier 1.
                    // Locate and SetOnOff take this 1-based number and subtract one again when
                    // building their ids.
                    if (_dicoDpcRect.ContainsKey((byte)currentId.SrcAddr) == false)
                    {
                        DpcRect newRect = new(DpcRect.ModeDpc.Rectifier);
                        _dicoDpcRect.Add((byte)currentId.SrcAddr, newRect);
                        var eq = Rectifier.CreateOrGetFromDeviceInventory(_compasMonitoringGlobals, EquipmentSimpleLink, (uint)(currentId.SrcAddr + 1), 0);
                        eq.NotifyNewIDevice(newRect);
                    }
                    _dicoDpcRect[(byte)currentId.SrcAddr].DecodeData(currentId, data);
                }
            }
            else if (currentId.Prtcltyp == 0x107)
            {
                if ((byte)currentId.SrcAddr < 240) //0xf0
                {
                    // MPPT equipment numbers start at 101: address 0 becomes 101 and address 5
                    // becomes 106. This keeps them apart from rectifiers numbered 1 to 240.
                    if (_dicoDpcMppt.ContainsKey((byte)currentId.SrcAddr) == false)
                    {
                        DpcRect newMppt = new(DpcRect.ModeDpc.Mppt);
                        _dicoDpcMppt.Add((byte)currentId.SrcAddr, newMppt);
                        var eq = Rectifier.CreateOrGetFromDeviceInventory(_compasMonitoringGlobals, EquipmentSimpleLink, (uint)(101 + currentId.SrcAddr), 0);
                        eq.NotifyNewIDevice(newMppt);
                    }
                    _dicoDpcMppt[(byte)currentId.SrcAddr].DecodeData(currentId, data);
                }
            }
        }
        #endregion

        #region  interface

        public DeviceInfo Info { get; set; }
        public Dictionary<string, IEntry> Entries { get; set; }
        public List<Elements.LinkableElements> CollectionOfLinkable { get; set; }

        public void RefreshSlow()
        {
            // While no rectifier has answered, the request for data type 3 goes out on every call.
            // Once one is known, the loop body runs at most once because i starts at 1, so exactly
            // one queued request is sent per call.
            if (_dicoDpcRect.Count == 0)//init
                SendRequest(3, ProtocolType.MRP);
            else if (_dicoDpcRect.Count > 0 && EntriesToUpdateRect.Count > 0)
            {
                //polling one per main loop
                for (int i = 1; EntriesToUpdateRect.Count > 0 && i > 0; i--)
                {
                    DpcOpDataType op1 = EntriesToUpdateRect[0];
                    EntriesToUpdateRect.RemoveAt(0);
                    int odId = op1.DataTyp;
                    SendRequest(odId, ProtocolType.MRP);
                }
            }
            // Refilling only when the queue is empty means every queued entry is sent before the
            // next rebuild is considered.
            if (EntriesToUpdateRect.Count == 0)
                UpdateEntriesToUpdateRect();

            // MPPT discovery works like rectifier discovery but requests data type 8 on the MNP
            // id.
            if (_dicoDpcMppt.Count == 0)//init
                SendRequest(8, ProtocolType.MNP);
            else if (_dicoDpcMppt.Count > 0 && EntriesToUpdateMppt.Count > 0)
            {
                for (int i = 1; EntriesToUpdateMppt.Count > 0 && i > 0; i--)
                {
                    DpcOpDataType op2 = EntriesToUpdateMppt[0];
                    EntriesToUpdateMppt.RemoveAt(0);
                    int odId = op2.DataTyp;
                    SendRequest(odId, ProtocolType.MNP);
                }
            }

            if (EntriesToUpdateMppt.Count == 0)
                UpdateEntriesToUpdateMppt();


            // At most one unit per dictionary is removed per call. The break leaves each foreach
            // right after Remove, so the key collection is not enumerated after it changed. Any
            // exception is swallowed, and a unit still flagged MustBeRemoved is checked again on
            // the next call.
            try
            {
                foreach (byte key in _dicoDpcRect.Keys)
                {
                    if (_dicoDpcRect[key].MustBeRemoved)
                    {
                        _dicoDpcRect.Remove(key);
                        break;
                    }
                }
                foreach (byte key in _dicoDpcMppt.Keys)
                {
                    if (_dicoDpcMppt[key].MustBeRemoved)
                    {
                        _dicoDpcMppt.Remove(key);
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the rectifier queue from the first unit in _dicoDpcRect only. The other units'
        /// entries are not consulted, and the requests go to the MRP id, which carries no unit
        /// number.
        /// </summary>
        private void UpdateEntriesToUpdateRect()
        {
            if (EntriesToUpdateRect.Count > 0)
                return;
            if (_dicoDpcRect.Count == 0)
                return;
            int tick = CompasStaticVars.CachedTickCount;
            // Comparing the difference rather than the raw values keeps the check right when the
            // int tick counter wraps.
            if (_globalNextTick - tick > 0)
                return;
            // The next rebuild is set at most 1000 ticks ahead, and the loop below pulls it
            // earlier to the nearest pending entry. At tick 5000 it becomes 6000, and an entry
            // with NextTick 5400 lowers it to 5400.
            _globalNextTick = CompasStaticVars.CachedTickCount + 1000;
            Dictionary<byte, DpcRect>.KeyCollection.Enumerator enm = _dicoDpcRect.Keys.GetEnumerator();
            // MoveNext is not checked because Count was tested above, so Current is the first key.
            enm.MoveNext();
            byte key = enm.Current;

            enm.Dispose();
            foreach (DpcOpDataType op in _dicoDpcRect[key].dicoOd.Values)
            {
                int nextTick = op.NextTick;

                // Entries with a refresh time of 0 are never polled.
                if (op.RefreshTimeMs == 0) continue;
                // An entry is due once its NextTick has passed, e.g. NextTick 4990 at tick 5000.
                // Due entries are queued and have their wait reset through ResetWaitTick.
                if (nextTick - tick < 0)
                {
                    EntriesToUpdateRect.Add(op);
                    op.ResetWaitTick();
                }
                else
                {
                    if (nextTick - _globalNextTick < 0)
                        _globalNextTick = nextTick;
                }
            }
        }

        /// <summary>
        /// Mirror of UpdateEntriesToUpdateRect for MPPT units. It shares the same _globalNextTick,
        /// so it returns early if the rectifier rebuild in the same call advanced it.
        /// </summary>
        private void UpdateEntriesToUpdateMppt()
        {
            if (EntriesToUpdateMppt.Count > 0)
                return;
            if (_dicoDpcMppt.Count == 0)
                return;
            int tick = CompasStaticVars.CachedTickCount;
            if (_globalNextTick - tick > 0)
                return;
            _globalNextTick = CompasStaticVars.CachedTickCount + 1000;
            Dictionary<byte, DpcRect>.KeyCollection.Enumerator enm = _dicoDpcMppt.Keys.GetEnumerator();
            enm.MoveNext();
            byte key = enm.Current;

            enm.Dispose();
            foreach (DpcOpDataType op in _dicoDpcMppt[key].dicoOd.Values)
            {
                int nextTick = op.NextTick;

                if (op.RefreshTimeMs == 0) continue;
                if (nextTick - tick < 0)
                {
                    EntriesToUpdateMppt.Add(op);
                    op.ResetWaitTick();
                }
                else
                {
                    if (nextTick - _globalNextTick < 0)
                        _globalNextTick = nextTick;
                }
            }
        }

        /// <summary>
        /// Identical to SetVoltage except that the frame goes to the MNP id.
        /// </summary>
        public void SetVoltageMppt(float volt)
        {
            byte[] vbytess = BitConverter.GetBytes(volt);
            CanMsg msg = new CanMsg()
            {
                MsgType = CanMsg.MsgtypeExtended,
                Id = (uint)ProtocolType.MNP,
                Length = 8,
                Data = new byte[] { 0xF0, 0x20, 0, 0x58, 0, 0, 0, 0 }
            };
            msg.Data[4] = vbytess[3];
            msg.Data[5] = vbytess[2];
            msg.Data[6] = vbytess[1];
            msg.Data[7] = vbytess[0];
            _compasMonitoringGlobals.Debug.DebugStringsCan.AddString(msg, "WRITE-EXTENDED");
            _compasMonitoringGlobals.PhysicalCANChannels[0].AddToSendMessageQueueIfNotExist(msg, true);
        }

        public void SetVoltage(float volt)
        {
            byte[] vbytess = BitConverter.GetBytes(volt);
            CanMsg msg = new CanMsg()
            {
                MsgType = CanMsg.MsgtypeExtended,
                Id = (uint)ProtocolType.MRP,
                Length = 8,
                Data = new byte[] { 0xF0, 0x20, 0, 0x58, 0, 0, 0, 0 }
            };
            // BitConverter yields host byte order. On a little-endian host, this reversal puts the
            // float's most significant byte first. Example: 53.5f is 0x42560000, giving Data[4..7]
            // = 42 56 00 00.
            msg.Data[4] = vbytess[3];
            msg.Data[5] = vbytess[2];
            msg.Data[6] = vbytess[1];
            msg.Data[7] = vbytess[0];
            _compasMonitoringGlobals.Debug.DebugStringsCan.AddString(msg, "WRITE-EXTENDED");
            _compasMonitoringGlobals.PhysicalCANChannels[0].AddToSendMessageQueueIfNotExist(msg, true);
        }
        /// <summary>
        /// Sent to the fixed MRP id. It differs from Locate's payload only in leaving bytes 2 and 3
        /// at zero.
        /// </summary>
        public void ClearLocate()
        {
            CanMsg cm1 = new CanMsg
            {
                MsgType = CanMsg.MsgtypeExtended,
                Id = (uint)ProtocolType.MRP,
                Length = 8,
                Data = new byte[] { 0xf0, 0x04, 0, 0, 0x40, 0, 0, 0 }
            };
            _compasMonitoringGlobals.Debug.DebugStringsCan.AddString(cm1, "WRITE-EXTENDED");
            _compasMonitoringGlobals.PhysicalCANChannels[0].AddToSendMessageQueueIfNotExist(cm1, true);
        }
        public void Locate(uint id)
        {
            // The 1-based number is shifted into bits 8 to 15: id 1 gives 0x102800F0 and id 3
            // gives 0x102802F0. An id of 0 wraps as a uint, so callers pass 1 or more.
            id--;
            CanMsg cm1 = new CanMsg
            {
                MsgType = CanMsg.MsgtypeExtended,
                Id = 0x102800F0 + (id << 8), //1028XXF0 -> XX = rectifier ID
                Length = 8,
                Data = new byte[] { 0xf0, 0x04, 0x40, 0x40, 0x40, 00, 00, 00 }
            };
            _compasMonitoringGlobals.Debug.DebugStringsCan.AddString(cm1, "WRITE-EXTENDED");
            _compasMonitoringGlobals.PhysicalCANChannels[0].AddToSendMessageQueueIfNotExist(cm1, true);
        }
        /// <summary>
        /// With setOff true, bytes 2 and 3 both become 0x80; with false they stay 0. Byte 4 is 0x80
        /// either way, and the id is built as in Locate.
        /// </summary>
        public void SetOnOff(uint id, bool setOff)
        {
            byte data = 0x00;
            if (setOff)
                data = 0x80;
            CanMsg cm1 = new CanMsg
            {
                MsgType = CanMsg.MsgtypeExtended,
                Id = 0x102800F0 + ((id - 1) << 8), //1028XXF0 -> XX = rectifier ID
                Length = 8,
                Data = new byte[] { 0xf0, 0x01, 0, 0, 0x80, 00, 00, 00 }
            };
            cm1.Data[2] = data; //Holding time
            cm1.Data[3] = data; //Override requested state
            _compasMonitoringGlobals.Debug.DebugStringsCan.AddString(cm1, "WRITE-EXTENDED");
            _compasMonitoringGlobals.PhysicalCANChannels[0].AddToSendMessageQueueIfNotExist(cm1, true);
        }

        public Equipment EquipmentSimpleLink { get; set; }
        /// <summary>
        /// Availability, status and equality are fixed values. IdForSorting reads Info, which must
        /// be assigned before it is used.
        /// </summary>
        public bool IsAvailable => true;
        public SomeEnum.DevStatus DevStatus => SomeEnum.DevStatus.Ok;
        public bool EqualTo(IDevice idev) => false;
        public uint IdForSorting => Info.Index;

        #endregion

        private void SendRequest(int dataType, ProtocolType pt)
        {
            CanMsg msg = new CanMsg()
            {
                MsgType = CanMsg.MsgtypeExtended,
                Id = (uint)pt,
                Length = 8,
                Data = new byte[]
                {
                    0xf0,
                    0,// RoundRobinByte
                    (byte)( dataType >> 8),//MSB DateType
                    (byte)( dataType & 0xff),//LSB DateType
                    0,
                    0,
                    0,
                    0
                }
            };
            // The byte is chosen by the first upper bound that dataType does not exceed: 3 gives
            // 0x11, 13 gives 0x12, 100 gives 0x20 and 150 gives 0x40. Above 192 it stays 0.
            // Example: dataType 3 produces F0 11 00 03 00 00 00 00.
            byte RoundRobinByte = 0;
            if (dataType <= 12)
                RoundRobinByte = 0x11;
            else if (dataType <= 24)
                RoundRobinByte = 0x12;
            else if (dataType <= 36)
                RoundRobinByte = 0x13;
            else if (dataType <= 48)
                RoundRobinByte = 0x14;
            else if (dataType <= 64)
                RoundRobinByte = 0x15;
            else if (dataType <= 80)
                RoundRobinByte = 0x16;
            else if (dataType <= 128)
                RoundRobinByte = 0x20;
            else if (dataType <= 136)
                RoundRobinByte = 0x30;
            else if (dataType <= 192)
                RoundRobinByte = 0x40;

            msg.Data[1] = RoundRobinByte;

            _compasMonitoringGlobals.Debug.DebugStringsCan.AddString(msg, "WRITE-EXTENDED");
            _compasMonitoringGlobals.PhysicalCANChannels[0].AddToSendMessageQueueIfNotExist(msg, true);
        }

        /// <summary>
        /// Only rectifiers are searched, keyed by source address. The id is cast to byte, so 256
        /// looks up key 0. A missing key appends an error line instead of throwing.
        /// </summary>
        public void AppendOdInfo(uint id, StringBuilder str)
        {
            if (_dicoDpcRect.ContainsKey((byte)id))
            {
                _dicoDpcRect[(byte)id].AppendAllInfo(str);
                return;
            }
            str.Append("error, node does not exists");
        }
        /// <summary>
        /// Lists every rectifier and then every MPPT unit, in dictionary enumeration order, each
        /// under a "Node" header with the raw source address.
        /// </summary>
        public void AppendOdsInfo(StringBuilder str)
        {
            str.Append("Rectifiers:\r\n");
            foreach (var id in _dicoDpcRect.Keys)
            {
                str.Append($"Node {id}\r\n");
                _dicoDpcRect[id].AppendAllInfo(str);
                str.Append("\r\n\r\n");
            }
            str.Append("\r\nMPPT:\r\n");
            foreach (var id in _dicoDpcMppt.Keys)
            {
                str.Append($"Node {id}\r\n");
                _dicoDpcMppt[id].AppendAllInfo(str);
                str.Append("\r\n\r\n");
            }
        }
    }
}
