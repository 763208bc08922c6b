/*
 * Wraps a received CanMsg with the CANopen message type deduced from its identifier and decodes
 * SDO fields from its data bytes. It also provides static builders that encode SDO requests,
 * responses and aborts into new 8-byte CanMsg frames. FactoryCreate takes an instance from
 * StaticObjectPool, stores the frame and sets MsgType through GetMsgType. The decoding properties
 * then read CanMsg.Data on every access, and FreeRessource pushes the instance back to the pool.
 * Decoders and builders share one packed layout for index and subindex: index high byte in bits
 * 16-23, index low byte in bits 8-15, subindex in bits 0-7.
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.Features.CanBus;

namespace ZalmeMex.Features.CanOpen
{
    /// <summary>
    /// Wrapper around a Can Msg 
    /// but specifically for a can open msg
    /// with Canopen specific Members
    /// NEVER TAKE CanOpenMsg anywhere except 
    /// into the CAN ReceptionThread ----> Into the CanOpenMgr !!!!!!
    /// </summary>
    public class CanOpenMsg 
    {
        /// <summary>
        /// Set by FactoryCreate. The properties below read it directly, so it must be non-null,
        /// with Data long enough for the offsets they access (up to index 7).
        /// </summary>
        public CanMsg CanMsg;
        /// <summary>
        /// Deduced from CanMsg.Id by GetMsgType at creation. It decides how SdoType reads the
        /// command specifier and what base NodeId subtracts.
        /// </summary>
        public CanOpenMsgType MsgType;

        public SdoTypeE SdoType
        {
            // The abort test comes first and ignores MsgType. Byte 0x80 has specifier 4, which
            // neither switch maps, so without this test an abort would come back as Unknown.
            get
            {
                // Check abort
                if(CanMsg.Data[0] == 0x80)
                {
                    return SdoTypeE.AbortMsg;
                }


                // For TxSdo the server specifier 0..3 is returned as enum values 4..7, while for
                // RxSdo the client specifier maps to the enum value with the same number. Example:
                // command byte 0x43 on a TxSdo frame gives cs 2, so ServerInitiateUploadResponse.
                int cs = SdoXcs;

                if (MsgType == CanOpenMsgType.TxSdo)
                {
                    switch (cs)
                    {
                        case 0:return SdoTypeE.ServerUploadSegmentResponse;
                        case 1:return SdoTypeE.ServerDownloadSegmentResponse;
                        case 2:return SdoTypeE.ServerInitiateUploadResponse;
                        case 3:return SdoTypeE.ServerInitiateDownloadResponse;
                    }
                }
                else if (MsgType == CanOpenMsgType.RxSdo)
                {
                    switch (cs)
                    {
                        case (int)SdoTypeE.ClientDownloadSegmentRequest:return SdoTypeE.ClientDownloadSegmentRequest;
                        case (int)SdoTypeE.ClientInitiateDownloadRequest:return SdoTypeE.ClientInitiateDownloadRequest;
                        case (int)SdoTypeE.ClientInitiateUploadRequest:return SdoTypeE.ClientInitiateUploadRequest;
                        case (int)SdoTypeE.ClientUploadSegmentRequest:return SdoTypeE.ClientUploadSegmentRequest;
                    }
                }

                // Reached for any MsgType other than the two SDO types, or for specifiers 4 to 7.
                return SdoTypeE.Unknown;
            }
        }

        public int SdoLength
        {
            // Returns -1 when bit 1 of the command byte is clear; otherwise 4 minus the 2-bit
            // count in bits 2-3, so 0x4B gives 4 - 2 = 2.
            get
            {
                byte cmd = CanMsg.Data[0];

                bool expedited = (cmd & 0x2) == 0x2;
                if (!expedited)
                    return -1;

                int s = (cmd >> 2) & 0x3;

                return (4 - s);
            }
        }


        /// <summary>
        /// Assembles the expedited payload little-endian from byte 4 upward, using only as many
        /// bytes as SdoLength reports. A non-expedited frame (-1) yields 0. Example: length 2 with
        /// Data[4]=0x34 and Data[5]=0x12 gives 0x1234.
        /// </summary>
        public uint SdoValue
        {
            get
            {
                int sdolen = SdoLength;
                uint val = 0;

                if (sdolen > 0)
                {
                    val += CanMsg.Data[4];
                }
                if (sdolen > 1)
                {
                    val += ((uint) CanMsg.Data[5] << 8);
                }
                if (sdolen > 2)
                {
                    val += ((uint) CanMsg.Data[6] << 16);
                }
                if (sdolen > 3)
                {
                    val += ((uint) CanMsg.Data[7] << 24);
                }
                return val;
            }
        }

        /// <summary>
        /// Does not look at the command byte, so it decodes bytes 4-7 little-endian for any frame.
        /// </summary>
        public uint AbortValue
        {
            get
            {
                uint val = 0;

                val += CanMsg.Data[4];
                val += ((uint)CanMsg.Data[5] << 8);
                val += ((uint)CanMsg.Data[6] << 16);
                val += ((uint)CanMsg.Data[7] << 24);
                
                return val;
            }
        }

        public bool IsSdo()
        {
            return (MsgType == CanOpenMsgType.TxSdo) || (MsgType == CanOpenMsgType.RxSdo);
        }

        public byte NodeId
        {
            // Subtracts the identifier base of MsgType. Emergency starts at 0x81 in the enum, so
            // 0x80 is used instead to make id 0x85 give node 5; an RxSdo id 0x605 likewise gives
            // node 5.
            get { return (byte) (CanMsg.Id - (MsgType == CanOpenMsgType.Emergency ? 0x80 : (int) MsgType)); }
        }

        public int SdoIndex
        {
            // The index is stored little-endian in bytes 1-2: Data[1]=0x18 and Data[2]=0x10 give
            // 0x1018.
            get { return (CanMsg.Data[2] << 8) + CanMsg.Data[1]; }
        }

        public int SdoSubIndex
        {
            get { return CanMsg.Data[3]; }
        }

        public int SdoIndexSubIndex
        {
            // Packs index and subindex into the layout the response builders take: index 0x1018
            // with subindex 1 gives 0x101801.
            get { return (CanMsg.Data[2] << 16) + (CanMsg.Data[1] << 8) + (CanMsg.Data[3]); }
        }

        /// <summary>
        /// bit 5, 6, 7
        /// Client Command specifier
        /// </summary>
        public int SdoXcs {
            get
            {
                // Keeps the top three bits of the command byte: 0x43 & 0xE0 = 0x40, shifted right
                // by 5, gives 2.
                return (CanMsg.Data[0] & 0xe0) >> 5; 
            }
        }

        public bool SdoIsExpeditedTransfer
        {
            // Same bit-1 test that SdoLength uses before returning -1.
            get { return ((CanMsg.Data[0] & 0x02)!= 0); }
        }
        public bool SdoResponseIsAbort
        {
            // Same exact-byte test that SdoType makes before decoding the specifier.
            get { return CanMsg.Data[0] == 0x80; }
        }

        // Can open specific deduced informations

        /// <summary>
        /// Depending on Id, will check which kind of Canopen msg is this 
        /// (Nmt, Sync, RxSdo, Tx.....)
        /// </summary>
        /// <returns></returns>
        private CanOpenMsgType GetMsgType(uint id)
        {
            // These decimal limits equal the hex bases in CanOpenMsgType (2021 = 0x7E5, 2020 =
            // 0x7E4, 1792..1919 = 0x700..0x77F). LSS and Guard are tested first because their ids
            // lie above 1536 and would otherwise be taken as RxSdo.
            if (id == 2021)
            {
                return CanOpenMsgType.LssTx;
            }

            if (id == 2020)
            {
                return CanOpenMsgType.LssRx;
            }

            if ((id >= 1792) && (id <= 1919))
            {
                return CanOpenMsgType.Guard;
            }

            // From here each test checks only a lower bound, so the order matters: each range ends
            // where the previous test began. Any id at or above 0x600 not matched above counts as
            // RxSdo.
            if (id >= 1536)
            {
                return CanOpenMsgType.RxSdo;
            }

            if (id >= 1408)
            {
                return CanOpenMsgType.TxSdo;
            }

            if (id >= 1280)
            {
                return CanOpenMsgType.RxPdo4;
            }

            if (id >= 1152)
            {
                return CanOpenMsgType.TxPdo4;
            }

            if (id >= 1024)
            {
                return CanOpenMsgType.RxPdo3;
            }

            if (id >= 896)
            {
                return CanOpenMsgType.TxPdo3;
            }

            if (id >= 768)
            {
                return CanOpenMsgType.RxPdo2;
            }

            if (id >= 640)
            {
                return CanOpenMsgType.TxPdo2;
            }

            if (id >= 512)
            {
                return CanOpenMsgType.RxPdo1;
            }

            if (id >= 384)
            {
                return CanOpenMsgType.TxPdo1;
            }

            // This exact test comes before the 129 bound so that 0x100 is not taken as Emergency.
            // Ids 0x101-0x17F still fall into Emergency.
            if (id == 256)
            {
                return CanOpenMsgType.TimeStamp;
            }

            if (id >= 129)
            {
                return CanOpenMsgType.Emergency;
            }

            // Ids 1 to 127 match none of these tests and give Unknown.
            if (id == 0)
            {
                return CanOpenMsgType.Nmt;
            }
            if (id == 128)
            {
                return CanOpenMsgType.Sync;
            }

            return CanOpenMsgType.Unknown;
        }

        /// <summary>
        /// Values 0-3 equal the client command specifier and 4-7 equal the server specifier plus 4.
        /// AbortMsg and Unknown take the implicit values 8 and 9.
        /// </summary>
        public enum SdoTypeE
        {
            ClientDownloadSegmentRequest = 0,

            ClientInitiateDownloadRequest = 1,

            ClientInitiateUploadRequest = 2,
            ClientUploadSegmentRequest = 3,
            ServerUploadSegmentResponse = 4,
            ServerDownloadSegmentResponse = 5,
            ServerInitiateUploadResponse = 6,
            ServerInitiateDownloadResponse = 7,
            AbortMsg,
            Unknown
        }



        public CanOpenMsg()
        {
        }

        public static CanOpenMsg FactoryCreate(CanMsg canmsg)
        {
            // Both fields are overwritten, so a reused instance keeps nothing from its earlier
            // frame.
            CanOpenMsg ret = StaticObjectPool.PopOrNew<CanOpenMsg>();
            ret.CanMsg = canmsg;
            ret.MsgType = ret.GetMsgType(canmsg.Id);
            return ret;
        }


        public void FreeRessource()
        {
           // CanMsg is not cleared here. If the pool hands this object out again, FactoryCreate
           // overwrites it, so a reference kept past this call may see another frame.
           StaticObjectPool.Push(this); 
        }


        #region Response builders
        public static CanMsg SdoResponseReadExpedited(uint nodeId, int indexSubIndex, uint length, uint data)
        {
            // Lengths above 4 cannot be sent expedited and give null.
            if (length > 4)
            {
                return null;
            }


            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.TxSdo, 8);

            // 0x43 marks an expedited initiate upload response with size indicated. The
            // unused-byte count 4 - length goes into bits 2-3, so length 2 gives 0x43 | 0x08 =
            // 0x4B, which SdoLength decodes back to 2.
            res.Data[0] = (byte) (0x43 | ((4-length) << 2));
            // Unpacks the SdoIndexSubIndex layout: bits 8-15 go to byte 1 (index low), bits 16-23
            // to byte 2 (index high) and bits 0-7 to byte 3 (subindex).
            res.Data[1] = (byte) ((indexSubIndex >> 8) & 0xFF);
            res.Data[2] = (byte) ((indexSubIndex >> 8) >> 8);
            res.Data[3] = (byte) (indexSubIndex);
            // Only the first length bytes of data are written, little-endian, mirroring how
            // SdoValue reads them.
            if(length > 0)
            {
                res.Data[4] = (byte) (data & 0xFF);
            }
            if(length > 1)
            {
                res.Data[5] = (byte) ((data & 0xFF00) >> 8);
            }
            if(length > 2)
            {
                res.Data[6] = (byte) ((data & 0xFF0000) >> 16);
            }
            if(length > 3)
            {
                res.Data[7] = ((byte)((data & 0xFF000000) >> 24));
            }
            return res;
        }
        public static CanMsg SdoResponseReadNonExpedited(uint nodeId, int indexSubIndex, uint length)
        {
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.TxSdo, 8);
            
            // 0x41 announces a segmented upload with size indicated, so bytes 4-7 carry the total
            // length little-endian instead of data.
            res.Data[0] = 0x41;
            res.Data[1] = (byte)((indexSubIndex >> 8) & 0xFF);
            res.Data[2] = (byte)((indexSubIndex >> 8) >> 8);
            res.Data[3] = (byte)(indexSubIndex);
            res.Data[4] = (byte)(length & 0xFF);
            res.Data[5] = (byte)((length & 0xFF00) >> 8);
            res.Data[6] = (byte)((length & 0xFF0000) >> 16);
            res.Data[7] = ((byte)((length & 0xFF000000) >> 24));
            return res;
        }

        /// <summary>
        /// The size cannot exceed 7 bytes!!!
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="toggle"></param>
        /// <param name="datas"></param>
        /// <param name="startIndex"></param>
        /// <param name="size"></param>
        /// <param name="isLast"></param>
        /// <returns></returns>
        public static CanMsg SdoResponseReadSegmentedResponseFrame(uint nodeId, bool toggle, byte[] datas, int startIndex, int size, bool isLast)
        {
            // Sizes above 7 give null. startIndex + size must lie within datas, or the copy loop
            // throws IndexOutOfRangeException.
            if(size > 7) return null;
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.TxSdo, 8);
            res.Data[0] = 0;
            if (toggle)
            {
                res.Data[0] |= 0x10;
            }
            if (isLast)
            {
                res.Data[0] |= 1;
            }
            // The toggle goes in bit 4, the last-segment flag in bit 0 and the unused count 7 -
            // size in bits 1-3. Example: toggle set, last, size 3 gives 0x10 | 0x01 | 0x08 = 0x19.
            res.Data[0] |= (byte)(((7 - size) << 1)   );
            for (int i = 0; i < size; i++)
            {
                res.Data[i + 1] = datas[i + startIndex];
            }

            return res;
        }


        public static CanMsg SdoResponseWriteExpeditedResponse(uint nodeId, int indexSubIndex)
        {
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.TxSdo, 8);
            // 0x60 is the initiate download response. It echoes index and subindex and carries no
            // data.
            res.Data[0] = 0x60;
            res.Data[1] = (byte)((indexSubIndex >> 8) & 0xFF);
            res.Data[2] = (byte)((indexSubIndex >> 16) & 0xFF);
            res.Data[3] = (byte)(indexSubIndex);

            return res;
        }

        public static CanMsg SdoResponseWriteSegmentedFrameGetNext(UInt32 nodeId, bool toggle)
        {
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.TxSdo, 8);
            // 0x20 acknowledges a download segment, and toggle sets bit 4.
            res.Data[0] = 0x20;
            if (toggle)
            {
                res.Data[0] |= 0x10;
            }
            return res;
        }

        public static CanMsg SdoResponseAbort(uint nodeId, int indexSubIndex, EAbort eAbort)
        {
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.TxSdo, 8);
            // 0x80 marks an abort, and the abort code follows little-endian in bytes 4-7.
            res.Data[0] = 0x80;
            res.Data[1] = (byte)((indexSubIndex >> 8) & 0xFF);
            res.Data[2] = (byte)((indexSubIndex >> 16));
            res.Data[3] = (byte)(indexSubIndex);
            int eab = (int)eAbort;
            res.Data[4] = (byte)((eab) & 0xFF);
            res.Data[5] = (byte)((eab & 0xFF00) >> 8);
            res.Data[6] = (byte)((eab & 0xFF0000) >> 16);
            res.Data[7] = ((byte)((eab & 0xFF000000) >> 24));
            return res;
        }


        public enum EAbort
        {
            /// <summary>
            /// Evaluates to 0x06020000, written as bytes 00 00 02 06.
            /// </summary>
            NotFound = (0x6 << 24) + (0x2 << 16) + (0x0 << 8) + (0x0)
        }
        #endregion

        #region Request Builders


        public static CanMsg SdoRequestReadSegmentedFrameGetNext(uint nodeId, bool toggle)
        {
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.RxSdo, 8);
            // 0x60 asks the server for the next upload segment, and toggle sets bit 4.
            res.Data[0] = 0x60;

            if (toggle)
            {
                res.Data[0] |= 0x10;
            }
            return res;
        }

        /// <summary>
        /// Takes index and subindex separately, unlike the response builders, which take the packed
        /// value.
        /// </summary>
        public static CanMsg SdoRequestRead(uint nodeId, int index, byte subIndex)
        {
            
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.RxSdo, 8);
            // 0x40 is the initiate upload request. The index goes low byte first into bytes 1-2.
            res.Data[0] = 0x40;

            // index
            res.Data[1] = (byte) (index & 0xFF);
            res.Data[2] = (byte) (index >> 8);

            // subindex
            res.Data[3] = subIndex;
            return res;
        }


        public static CanMsg SdoRequestWriteExpedited(uint nodeId, int index, byte subIndex, uint data, uint size)
        {
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.RxSdo, 8);

            // 0x23 is an expedited initiate download with size indicated. Adding (4 - size) * 4
            // places the unused count in bits 2-3, so size 2 gives 0x2B.
            res.Data[0] = (byte) ((0x23) + ((4 - size) * 4));

            // index
            res.Data[1] = (byte) (index & 0xFF);
            res.Data[2] = (byte) (index >> 8);
            res.Data[3] = subIndex;
            
            if(size > 0)
            {
                res.Data[4] = (byte) (data & 0xFF);
            }
            if(size > 1)
            {
                res.Data[5] = (byte) ((data & 0xFF00) >> 8);
            }
            if(size > 2)
            {
                res.Data[6] = (byte) ((data & 0xFF0000) >> 16);
            }
            if(size > 3)
            {
                res.Data[7] = (byte) ((data & 0xFF000000) >> 24);
            }  

            return res;
        }


        public static CanMsg SdoRequestWriteSegmented(uint nodeId, int index, byte subIndex, uint length)
        {
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.RxSdo, 8);
            // 0x21 starts a segmented download with size indicated, and the total length goes
            // little-endian into bytes 4-7.
            res.Data[0] = 0x21;

            // index
            res.Data[1] = (byte)(index & 0xFF);
            res.Data[2] = (byte)(index >> 8);
            res.Data[3] = subIndex;
            res.Data[4] = (byte)(length & 0xFF);
            res.Data[5] = (byte)((length & 0xFF00) >> 8);
            res.Data[6] = (byte)((length & 0xFF0000) >> 16);
            res.Data[7] = (byte)((length & 0xFF000000) >> 24);
            return res;
        }


        /// <summary>
        /// The size cannot exceed 7 bytes!!!
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="toggle"></param>
        /// <param name="datas"></param>
        /// <param name="startIndex"></param>
        /// <param name="size"></param>
        /// <param name="isLast"></param>
        /// <returns></returns>
        public static CanMsg SdoRequestWriteFrameSegmented(uint nodeId, bool toggle, byte[] datas, int startIndex, int size, bool isLast)
        {
            // Same segment encoding as SdoResponseReadSegmentedResponseFrame, but sent on the
            // RxSdo identifier.
            if (size > 7) return null;
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.RxSdo, 8);
            res.Data[0] = 0;
            if (toggle)
            {
                res.Data[0] |= 0x10;
            }
            if (isLast)
            {
                res.Data[0] |= 0x01;
            }
            res.Data[0] |= (byte)((7 - size) << 1);

            for (int i = 0; i < size; i++)
            {
                res.Data[i + 1] = datas[i + startIndex];
            }

            return res;
        }

        public static CanMsg SdoRequestAbort(uint nodeId, int indexSubIndex, uint abortMsg)
        {
            // An abort sent on the RxSdo identifier, with abortMsg written little-endian as
            // SdoResponseAbort writes its EAbort value.
            CanMsg res = CanMsg.CreateFactory(nodeId + (uint)CanOpenMsgType.RxSdo, 8);
            res.Data[0] = 0x80;
            res.Data[1] = (byte)((indexSubIndex >> 8) & 0xFF);
            res.Data[2] = (byte)((indexSubIndex >> 16));
            res.Data[3] = (byte)(indexSubIndex);
            res.Data[4] = (byte)((abortMsg) & 0xFF);
            res.Data[5] = (byte)((abortMsg & 0xFF00) >> 8);
            res.Data[6] = (byte)((abortMsg & 0xFF0000) >> 16);
            res.Data[7] = ((byte)((abortMsg & 0xFF000000) >> 24));
            return res;
        }



        #endregion

        public byte[] DataCopy()
        {
            // Copies CanMsg.Length bytes into a new array, so the result does not share storage
            // with CanMsg.Data.
            byte[] ret = new byte[CanMsg.Length];
            for (int i = 0; i < CanMsg.Length; i++)
            {
                ret[i] = CanMsg.Data[i];
            }
            return ret;
        }



        /// <summary>
        /// Values are identifier bases. The builders add a node id to TxSdo or RxSdo, and NodeId
        /// subtracts the base, except for Emergency, where 0x80 is used.
        /// </summary>
        public enum CanOpenMsgType
        {
            Unknown = -1 ,
            Nmt = 0,
            Sync = 0x80,
            Emergency = 0x81, // ... 0xFF
            TimeStamp = 0x100,
            TxPdo1 = 0x180, // ... 0x1FF
            RxPdo1 = 0x200, // ... 0x27F
            TxPdo2 = 0x280, // ... 0x2FF
            RxPdo2 = 0x300, // ... 0x37F
            TxPdo3 = 0x380, // ... 0x3FF
            RxPdo3 = 0x400, // ... 0x47F
            TxPdo4 = 0x480, // ... 0x4FF
            RxPdo4 = 0x500, // ... 0x57F
            TxSdo = 0x580, // ... 0x5FF
            RxSdo = 0x600, // ... 0x67F
            Guard = 0x700, // ... 0x77F
            LssRx = 0x7E4,
            LssTx = 0x7E5, 
        }
    }
}
