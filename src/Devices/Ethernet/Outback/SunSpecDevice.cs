/*
 * Reads a SunSpec register map from an Ethernet Modbus device. Each data refresh goes through
 * Init, which opens the connection and checks for the marker at register 40000. While the block
 * list is still empty, Init also walks the model headers and builds one Block for each recognised
 * model ID. The blocks are then read, either field by field or as larger sub-block reads split
 * into their fields, and the connection is closed. Afterwards the filled blocks can be written to
 * the console or appended to an HTML panel.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Ethernet.DevModbus;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Devices.Ethernet.Outback.Blocks;
using ZalmeMex.EthernetDevices.SunSpec.DataTypes;
using ZalmeMex.Devices.Ethernet.Sunspec;
using ZalmeMex.Inventory;

namespace ZalmeMex.Devices.Ethernet.Outback
{
    public class SunSpecDevice : EthernetModbusDevice
    {
        public const int SunspecModbusMapId = 0x53756E53; // "SunS"
        public const int SunspecEndBlockDid = 0xFFFF;
        /// <summary>
        /// Caps how many model headers DetectAndCreateBlocks reads. The tables below have one extra
        /// slot because the address after the last header is stored at index i, which can reach
        /// this value.
        /// </summary>
        protected const int MaxDevices = 24;

        /// <summary>
        /// Model IDs in the order DetectAndCreateBlocks found them; the last entry read is the end
        /// marker unless the cap was reached first.
        /// </summary>
        protected readonly ushort[] DeviceTable;
        /// <summary>
        /// Register address of each entry in DeviceTable, at the same index.
        /// </summary>
        protected readonly ushort[] DeviceOffsetTable;
        public readonly List<Block> Blocks;
        public bool IsOk;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDevReferenceName()
        {
            return "Sunspec";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SunSpecDevice(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
            : base(deviceInfoEth, ethDevMgr)
        {
            DeviceTable = new ushort[MaxDevices + 1];
            DeviceOffsetTable = new ushort[MaxDevices + 1];

            Blocks = new List<Block>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RefreshSs(Block block, SsData ssData)
        {
            // Fields are addressed relative to the block start, so Offset 40070 with Position 4
            // reads from 40074; the sum is cast back to ushort.
            ushort address = (ushort)(block.Offset + ssData.Position);
            ushort[] rawData = ModbusMaster.ReadHoldingRegisters(address, ssData.Size);
            ssData.LastRead = rawData;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RefreshBlock(Block block)
        {
            // Issues one Modbus read per field of the block.
            foreach (SsData ssData in block)
            {
                RefreshSs(block, ssData);
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RefreshBlockSmart(Block block)
        {
            // Without sub-blocks, the block falls back to one read per field.
            if (block.SubBlocks == null || block.SubBlocks.Count == 0)
            {
                return RefreshBlock(block);
            }
            // Each sub-block is fetched in a single read, and every field whose start Position
            // lies inside it gets its own copy of the matching registers. Fields outside all
            // sub-blocks keep their previous LastRead.
            foreach (Block.SubBlock bloc in block.SubBlocks)
            {
                ushort address = (ushort)(block.Offset + bloc.Start);
                ushort[] rawData = ModbusMaster.ReadHoldingRegisters(address, bloc.Size);
                foreach (SsData ssData in block)
                {
                    if (ssData.Position >= bloc.Start && ssData.Position < bloc.Start + bloc.Size)
                    {
                        ushort[] dataLine = new ushort[ssData.Size];
                        for (int i = 0; i < ssData.Size; i++)
                        {
                            // Example: a sub-block with Start 2 and Size 10 and a field at
                            // Position 5 with Size 2 copies rawData[3] and rawData[4].
                            dataLine[i] = rawData[ssData.Position - bloc.Start + i];
                        }
                        ssData.LastRead = dataLine;
                    }
                }
            }
            return true;
        }

        public bool ImplementsSunSpec
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Performs a live Modbus read on every access; the two registers at 40000 are
                // joined high word first and compared with the marker.
                ushort[] data = ModbusMaster.ReadHoldingRegisters(40000, 2);
                int firstRead = ((data[0] << 16) | data[1]);
                if (firstRead == SunspecModbusMapId)
                {
                    return true;
                }
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DetectAndCreateBlocks()
        {
            // size starts at 0, so the first pass moves address from 40000 to 40002, the register
            // just after the two-register marker.
            ushort size = 0;
            int i = 0;
            ushort address = 40000;
            do
            {
                // The cap is checked before reading, so at most MaxDevices headers are read, and i
                // is left at MaxDevices when the cap triggers.
                if (i >= MaxDevices)
                {
                    break;
                }
                // Each header is two registers (model ID, then length), so the next header sits
                // length + 2 registers further on. Example: model 1 with length 66 at 40002 puts
                // the next header at 40070, and model 101 with length 50 there puts the next one
                // at 40122.
                address += (ushort)(size + 2);
                DeviceOffsetTable[i] = address;
                ushort[] data = ModbusMaster.ReadHoldingRegisters(address, 2);
                size = data[1];
                DeviceTable[i] = data[0];
            } while (DeviceTable[i++] != SunspecEndBlockDid);
            // The first block's offset is moved back to 40000 so it starts at the marker, whereas
            // later offsets point at their model ID register.
            DeviceOffsetTable[0] = (ushort)(DeviceOffsetTable[0] - 2);
            // Stores the last address read in the spare slot after the final entry.
            DeviceOffsetTable[i] = address;
            for (int j = 0; j < i; j++)
            {
                // IDs without a registry entry give null and are skipped; the end marker has an
                // entry, so it yields a block too.
                Block block = SunSpecTypeInfos.GetBlockForDid(DeviceTable[j], DeviceOffsetTable[j]);
                if (block != null)
                {
                    Blocks.Add(block);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Init()
        {
            // Returns early, without calling for disconnection, when the connection cannot be
            // opened.
            bool ok = EthernetModbusDriver.ModbusInitConnection();
            if (!ok)
            {
                IsOk = false;
                return false;
            }
            // A device without the marker is disconnected and marked not OK.
            if (!ImplementsSunSpec)
            {
                EthernetModbusDriver.ModbusForceDisconnection();
                IsOk = false;
                return false;
            }
            // Detection runs only while no blocks exist, so the layout found on the first
            // successful Init is reused by later refreshes.
            if (Blocks.Count == 0)
            {
                DetectAndCreateBlocks();
            }
            IsOk = true;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshBlocks()
        {
            // Each refresh opens its own connection through Init and closes it after all blocks
            // are read. When Init fails, nothing is read and the blocks keep their last values.
            if (Init())
            {
                foreach (Block block in Blocks)
                {
                    RefreshBlockSmart(block);
                }
                EthernetModbusDriver.ModbusForceDisconnection();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DislplayBlocksInConsole()
        {
            foreach (Block block in Blocks)
            {
                block.DisplayInConsole();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendHtmlBlocks(StringBuilder html)
        {
            html.Append("<div class='panel panel-default'>");
            // The panel is titled with the device IP address and holds each block's own HTML in
            // list order.
            html.Append("<div class='panel-heading'>" + DeviceInfoEth.IpAddress + "</div>");
            html.Append("<div class='panel-body'>");
            foreach (Block block in Blocks)
            {
                block.AppendBlockToHtml(ref html);
            }
            html.Append("</div>");
            html.Append("</div>");
        }

        #region EthernetModbusDevice Abstract

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSerial()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSoftware()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetExtraInfo()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
        {
            // Do nothing
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshData()
        {
            // A data refresh is the full cycle of RefreshBlocks: connect, detect if needed, read,
            // then disconnect.
            RefreshBlocks();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ManageRemoval()
        {
            return true;
        }

        #endregion EthernetModbusDevice Abstract
    }
}
