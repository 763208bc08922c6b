/*
 * Answers SDO requests arriving over CAN with replies addressed from node 127, and probes for
 * another node of the same kind. AskToDetectOtherNode sends an SDO read of index 0xFEFE, sub-index
 * 1, to node 127. NewSdoResponse sets OtherNodeCompasDetected when a reply for that object
 * arrives, and ReplySdoUploadRequest answers the same object with a constant. Other upload and
 * download requests are matched against the value-object list of DC system 1. They are answered
 * through SdoUploadResponse or SdoDownloadResponse, which build expedited SDO frames and queue
 * them on the physical CAN channel.
 */
#region Using directives

using ZalmeMex.CanOpen;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Network;
using ZalmeMex.Features.Strings;

#endregion

namespace ZalmeMex.Monitoring
{
    public class NodeCompas
    {
        private CompasGlobals _compasMonitoringGlobals;
        private CANOpen canOpenMgr;
        /// <summary>
        /// Set when a reply to the 0xFEFE/01 probe arrives; nothing in this class clears it.
        /// </summary>
        public bool OtherNodeCompasDetected = false;


        public NodeCompas(CompasGlobals compasMonitoringGlobals, CANOpen newCanOpenMgr)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
            canOpenMgr = newCanOpenMgr;
        }

        public void NewSdoResponse(int indexSubIndex, uint data)
        {
            // The key packs index and sub-index as index << 8 | subIndex, so 0xFEFE01 means index
            // 0xFEFE, sub-index 1.
            if(indexSubIndex == 0xFEFE01)
            {
                OtherNodeCompasDetected = true;
            }            
        }

        public void AskToDetectOtherNode()
        {
            CanMsg msg = CanOpenMsg.SdoRequestRead(127, 0xFEFE, 0x01);
            canOpenMgr.PhysicalCANChannel.AddToSendMessageQueueIfNotExist(msg, false);
        }

        public void ReplySdoUploadRequest(uint anIndexSubIndex)
        {
            if(anIndexSubIndex == 0xFEFE01)
            {
                // The probe object is answered with a 4-byte constant before any DC system lookup.
                SdoUploadResponse(127, (ushort)(anIndexSubIndex >> 8), (byte)(anIndexSubIndex), 4,0x11223344);
                return;
            }

            {
                // Only the DC system with key 1 is searched. The first value object whose
                // IndexSubIndex matches and that has a getter answers; with no match, no response
                // is sent.
                if (_compasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems.ContainsKey(1))
                {
                    DcSystem curDcSys = _compasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems[1];
                    if (curDcSys != null)
                    {
                        for (int j = 0; j < curDcSys.ListVodDCSystem.Count; j++)
                        {
                            VodEntry aVod = curDcSys.ListVodDCSystem[j];
                            if (aVod.IndexSubIndex == anIndexSubIndex && aVod.MyGetValue != null)
                            {
                                uint val = aVod.MyGetValue();
                                // The entry's Length sets the data size, and SdoUploadResponse
                                // sends nothing for lengths above 4.
                                SdoUploadResponse(127, (ushort)(anIndexSubIndex >> 8), (byte)anIndexSubIndex, aVod.Length, val);
                                return;
                            }
                        }
                    }
                }
            }
        }

        public void ReplySdoDownloadRequest(uint anIndexSubIndex, uint data)
        {
            {
                // Same lookup as for uploads, but the entry needs a writer. An unmatched request
                // gets no acknowledgement.
                if (_compasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems.ContainsKey(1))
                {
                    DcSystem curDcSys = _compasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems[1];

                    for (int j = 0; j < curDcSys.ListVodDCSystem.Count; j++)
                    {
                        VodEntry aVod = curDcSys.ListVodDCSystem[j];
                        if (aVod.IndexSubIndex == anIndexSubIndex && aVod.MyWriteValue != null)
                        {
                            // The value is written before the acknowledgement is queued.
                            aVod.MyWriteValue(data);
                            SdoDownloadResponse(127, (ushort)(anIndexSubIndex >> 8), (byte)(anIndexSubIndex));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the acknowledgement of an SDO download.
        /// </summary>
        private void SdoDownloadResponse(uint nodeId, ushort index, byte subIndex)
        {
            // The COB-ID is the node id plus the TxSdo function code, and the frame carries 4 data
            // bytes.
            CanMsg msg = CanMsg.CreateFactory(nodeId + (uint)(CanOpenMsg.CanOpenMsgType.TxSdo),
                                              (byte)4);
            // 0x60 is the CANopen download-response command; bytes 1 and 2 carry the index low
            // byte first, and byte 3 carries the sub-index.
            msg.Data[0] = 0x60;
            msg.Data[1] = (byte)(index & 0xFF);
            msg.Data[2] = (byte)(index >> 8);
            msg.Data[3] = subIndex;

            canOpenMgr.PhysicalCANChannel.AddToSendMessageQueueIfNotExist(msg, false);
        }

        public void SdoUploadResponse(uint nodeId, ushort index, byte subIndex, byte size, uint data)
        {
            // Only expedited transfers of up to 4 bytes are built; larger sizes send nothing.
            if (size <= 4)
            {
                CanMsg msg = CanMsg.CreateFactory(nodeId + (uint)(CanOpenMsg.CanOpenMsgType.TxSdo),
                                                  (byte)(4 + size));
                // 0x43 marks an expedited, size-indicated upload response, and bits 2–3 hold the
                // count of unused bytes. Example: size 2 gives 0x43 | 2 << 2 = 0x4B, with a frame
                // length of 6.
                msg.Data[0] = (byte)(0x43 | (4 - size) << 2);
                msg.Data[1] = (byte)(index & 0xFF);
                msg.Data[2] = (byte)(index >> 8);
                msg.Data[3] = subIndex;

                // Data goes out least significant byte first; with size 4, 0x11223344 is sent as
                // 44 33 22 11.
                if (size > 0)
                    msg.Data[4] = (byte)((data & 0x000000FF) >> 0);
                if (size > 1)
                    msg.Data[5] = (byte)((data & 0x0000FF00) >> 8);
                if (size > 2)
                    msg.Data[6] = (byte)((data & 0x00FF0000) >> 16);
                if (size > 3)
                    msg.Data[7] = (byte)((data & 0xFF000000) >> 24);

                canOpenMgr.PhysicalCANChannel.AddToSendMessageQueueIfNotExist(msg, true);
            }
        }
    }
}
