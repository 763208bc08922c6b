/*
 * Uploads a firmware image file to one CANopen node as a chain of small messages written to the
 * node's firmware object, driven by a state machine. The constructor reads the file and its
 * header, then hooks the object's write-finished, read-finished and SDO-abort callbacks so that
 * each completed transfer calls ProgressState again. StartUpgradeNode starts the chain with a stop
 * message, an init message describing the image and a read of the node's reply. Then, for each
 * block of up to 28 bytes, it writes the block and, when validation is on, reads back the node's
 * 9-byte result. When no bytes remain, the node's CAN bootloader is told the bootload has ended; a
 * failed result parks the machine in Error, where further callbacks do nothing.
 */
#pragma warning disable 1591
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.OsPlatform.FixCF;

namespace ZalmeMex.Features.CanBus.Bootloader
{
    public class BootloaderEafu
    {
        //debug
        public static bool FullDebug = false;

        /* Other Instance that BootloadCtrl needs */
        private CanOpenNode _canOpenNode;

        //file stuff
        private EafuImgHdrS _header;

        /// <summary>
        /// Whole content of the loaded file, header included; blocks are cut from it starting at
        /// index 0, and a block that would run past its end stops the transfer in Error.
        /// </summary>
        public byte[] Datas;

        //components
        private CircularLog _logger;

        /// <summary>
        /// Re-entrancy guard for ProgressState: it is set for the duration of one step, so a
        /// callback arriving meanwhile returns without acting.
        /// </summary>
        private bool _inProgress;
        /// <summary>
        /// When true, each block write is followed by a read of the node's result before the next
        /// block is sent.
        /// </summary>
        private bool _doValidation = true;

        private StateEafu _stateEafu;
        /// <summary>
        /// Number of blocks written since construction; only used in the log line.
        /// </summary>
        private int counterBlock;

        /// <summary>
        /// Byte count of the block last sent; SendNextBlockIfAny adds it to offset and progress and
        /// subtracts it from size before the next block goes out.
        /// </summary>
        private int lengthOnTransfer;

        private uint offset; // Offset in the file
        /// <summary>
        /// Text of the header's 32-byte version field up to its first NUL, set by LoadFile.
        /// </summary>
        public string Version;

        private int size; //number of bytes left
        /// <summary>
        /// Running total of bytes moved past, updated together with offset.
        /// </summary>
        private int progress;

        /// <summary>
        /// Loads the file first, then, if a node is given, registers this instance on it and routes
        /// the node's firmware-object callbacks into the state machine; with a null node no
        /// callbacks are hooked. Whether LoadFile succeeded shows only in the log and in Datas
        /// staying null when the file is missing.
        /// </summary>
        public BootloaderEafu(string filePath, CanOpenNode node, CircularLog logger)
        {
            _logger = logger;

            LoadFile(filePath);

            _canOpenNode = node;
            
            if (_canOpenNode != null)
            {
                _logger.Notice("Init Eafu for node " + node.MyNodeIdMulti);
                _canOpenNode.BootLoaderEafu = this;
                _canOpenNode.OdNewFirmwareObject.OnWriteFinished = OnWriteTransferFinished;
                _canOpenNode.OdNewFirmwareObject.OnReadFinished = OnReadTransferFinished;
                _canOpenNode.OdNewFirmwareObject.OnSdoAbort = OnSdoTransferAborted;
            }
        }

        /// <summary>
        /// An abort during the read of a block's result is retried by going back to
        /// BlockValidationInit, which asks for the read again; the block itself is not resent. An
        /// abort in any other state is only logged.
        /// </summary>
        private void OnSdoTransferAborted()
        {
            _logger.Error("SDO Transfer aborted");
            if (_stateEafu == StateEafu.BlockValidationResult)
            {
                _logger.Notice("Retry");
                _stateEafu = StateEafu.BlockValidationInit;
                ProgressState();
            }
            else
            {
                _logger.Error("Stuck in state " + _stateEafu);
            }
        }

        /// <summary>
        /// States of the upload; the version-check states have no handling in ProgressState, and
        /// None, Canceled and Error count as not running.
        /// </summary>
        private enum StateEafu
        {
            None,
            Canceled,
            Error,

            //version check
            SendingCheckVersion,
            ReadCheckVersion,

            //update
            NeedSendInit,
            SendingInit,
            ReadAfterInit,
            BlockValidationInit,
            RequestStop,
            TransferFinished,
            BlockValidationResult
        }

        /**
         * Check if the Ctrl is running
         * return 
         **/

        public bool IsRunning()
        {
            // TransferFinished still counts as running, since only None, Error and Canceled are
            // excluded.
            return !(_stateEafu == StateEafu.None || _stateEafu == StateEafu.Error || _stateEafu == StateEafu.Canceled);
        }

        /// <summary>
        /// Performs one step of the upload and is called again by the firmware object's finish
        /// callbacks; each step writes a message or asks for a read, and the resulting callback
        /// advances to the next step.
        /// </summary>
        public void ProgressState()
        {
            // While the object is still writing or waiting for a manual read, the step is skipped;
            // the pending transfer's finish callback calls in again.
            if (_canOpenNode.OdNewFirmwareObject.IsWriting || _canOpenNode.OdNewFirmwareObject.ManualReadRequired)
            {
                _logger.Debug("BUSY");
                return;
            }
            if (_inProgress)
            {
                return;
            }
            _inProgress = true;
            switch (_stateEafu)
            {
                // Order of the upload: RequestStop writes the stop message, NeedSendInit writes
                // the init message, SendingInit asks to read the node's reply, and ReadAfterInit
                // checks it and sends the first block.
                case StateEafu.RequestStop:
                {
                    _logger.Debug("Request Stop");
                    eafu_send_stop_xfer();
                    _stateEafu = StateEafu.NeedSendInit;
                    break;
                }
                case StateEafu.NeedSendInit:
                {
                    _logger.Debug("Need Send Init");
                    _stateEafu = StateEafu.SendingInit;
                    eafu_init_xfer();
                    break;
                }
                    

                case StateEafu.SendingInit:
                {
                    _logger.Debug("Sending Init");
                    _stateEafu = StateEafu.ReadAfterInit;
                    _canOpenNode.OdNewFirmwareObject.AskRefresh();
                    _logger.Notice("STEP ReadAfterInit : READ");
                    break;
                }
                    

                case StateEafu.ReadAfterInit:
                {
                    _logger.Debug("Read After Init");
                    // A non-zero SDO abort code from the read is cleared and the read is asked
                    // again, staying in ReadAfterInit.
                    if (_canOpenNode.OdNewFirmwareObject.SdoAbortErrorCode != 0)
                    {
                        _canOpenNode.OdNewFirmwareObject.SdoAbortErrorCode = 0;
                        _logger.Debug("ReadAfterInit RETRY");
                        _canOpenNode.OdNewFirmwareObject.AskRefresh();
                        
                        break;
                    }
                    // The reply counts as success when it is exactly 9 bytes with error 0; in
                    // emulation mode any reply is accepted.
                    EafuCmdResult result = new EafuCmdResult(_canOpenNode.OdNewFirmwareObject.CoEntBytes);
                    if ((result.Valid && result.Error == 0) || PlatformMgr.IsEmulationMode)
                    {
                        // lengthOnTransfer is reset to 0 here, so the first SendNextBlockIfAny leaves
                        // offset at 0 and sends the first block.
                        size = (int) _header.size;
                        offset = 0;
                        progress = 0;
                        lengthOnTransfer = 0;

                        _logger.Debug("Starting SENDING");
                        SendNextBlockIfAny();
                    }
                    else
                    {
                        // A reply of the wrong length sets Error without a log line; only a
                        // well-formed reply with a non-zero error is logged.
                        _stateEafu = StateEafu.Error;
                        if (result.Valid)
                        {
                            _logger.Error(string.Format("Bootloader Eafu Init transfer failed, status = {0}", result.Error));
                        }
                    }
                    break;
                }

                // After a block write finishes, this asks the node for its result; the
                // read-finished callback then lands in BlockValidationResult.
                case StateEafu.BlockValidationInit:
                    _canOpenNode.OdNewFirmwareObject.AskRefresh();
                    _logger.Debug("Asking Refresh");
                    _stateEafu = StateEafu.BlockValidationResult;
                    break;
                case StateEafu.BlockValidationResult:
                    if (_doValidation)
                    {
                        EafuCmdResult result = new EafuCmdResult(_canOpenNode.OdNewFirmwareObject.CoEntBytes);
                        if ((result.Valid && result.Error == 0) || PlatformMgr.IsEmulationMode)
                        {
                            _logger.Debug("Validation OK");
                        }
                        else
                        {
                            // A failed block result sets Error and returns directly, so no further
                            // block is sent and _inProgress has to be cleared here.
                            _stateEafu = StateEafu.Error;
                            if (result.Valid)
                            {
                                string resultString = string.Format("Bootloader Eafu block transfer failed, error = {0}, answer = {1}", result.Error, result.Answer);
                                _logger.Error(resultString);
                            }
                            else
                            {
                                _logger.Error("UNKNOWN ERROR");
                            }

                            _inProgress = false;
                            return;
                        }
                    }

                    // SendNextBlockIfAny moves past the block just confirmed; when nothing is
                    // left, the node's CAN bootloader is told the bootload has ended.
                    if (!SendNextBlockIfAny())
                    {
                        _stateEafu = StateEafu.TransferFinished;
                        _canOpenNode.CanOpenMgr.CANBootloader.EndTheBootload();
                        _logger.Notice("Bootload Eafu Finished");
                    }

                    break;
                // Finished, canceled, error and version-check states do nothing, so further
                // callbacks leave the machine where it is.
                case StateEafu.TransferFinished:
                    _logger.Notice("BOOTLOADER FINISHED SUCCESS");
                    break;
                case StateEafu.Canceled:
                    break;
                case StateEafu.Error:
                    break;
                case StateEafu.SendingCheckVersion:
                    break;
                case StateEafu.ReadCheckVersion:
                    break;
            }
            _inProgress = false;
        }

        /// <summary>
        /// Advances past the previously sent block and sends the next one if bytes remain. With
        /// header.size 100, blocks of 28 go at offsets 0, 28 and 56, then 16 at 84; after that,
        /// size drops to 0 and false is returned.
        /// </summary>
        private bool SendNextBlockIfAny()
        {
            size -= lengthOnTransfer;
            offset += (uint) lengthOnTransfer;
            progress += lengthOnTransfer;
            if (size > 0)
            {
                eafu_send_next_xfer();
                return true;
            }
            _logger.Debug("END BLOCK");
            return false;
        }

        private void OnWriteTransferFinished()
        {
            _logger.Debug("SDO Segmented Write Transfer Done");
            ProgressState();
        }

        private void OnReadTransferFinished()
        {
            _logger.Debug("SDO Segmented Read Transfer Done");
            ProgressState();
        }

        /// <summary>
        /// Builds one 32-byte XFER message from up to 28 bytes of Datas starting at offset, with
        /// the offset split into its low 16 bits and bits 16 to 23: offset 0x012345 gives Offsetl
        /// 0x2345 and Offseth 0x01. A short last block still sends all 32 bytes, with the unused
        /// tail left zero.
        /// </summary>
        private void eafu_send_next_xfer()
        {
            if (size > 0)
            {
                if (size > 28)
                {
                    lengthOnTransfer = 28;
                }
                else
                {
                    lengthOnTransfer = size;
                }
                
                PlXferT xfer = new PlXferT();

                xfer.Offsetl = (ushort) (offset&0xffff);
                xfer.Offseth = (byte) (offset>>16);

                xfer.CopyDataFrom(Datas, (int)offset, lengthOnTransfer);
                
                // CopyDataFrom leaves Valid false when the block would run past the end of Datas;
                // the machine then stops in Error with nothing written.
                if (!xfer.Valid)
                {
                    _logger.Error("xfver no valid"); ;
                    _stateEafu = StateEafu.Error;
                    return;
                }

                _canOpenNode.OdNewFirmwareObject.Write(xfer.Datas);
                // The next state decides what the write-finished callback does: ask for the
                // result, or go straight to sending the next block.
                if (_doValidation)
                {
                    _stateEafu = StateEafu.BlockValidationInit;
                }
                else
                {
                    _stateEafu = StateEafu.BlockValidationResult;
                }

                counterBlock++;

                _logger.Debug(string.Format("Sending block {0} at offset {1} - size {2}", counterBlock, offset, lengthOnTransfer));
                if (FullDebug)
                {
                    Console.Write(".");
                }
            }
            else
            {
                _logger.Notice("Nothing to do");
            }
        }

        /// <summary>
        /// Offset is the start of the block last sent, and the total is the file length, header
        /// included.
        /// </summary>
        public string GetStringProgressInfo()
        {
            return offset + " / " + Datas.Length;
        }

        private void eafu_send_stop_xfer()
        {
            // One-byte STOP_XFER message, the first message of every upload.
            PlXferStopT stoppy = new PlXferStopT();
            _canOpenNode.OdNewFirmwareObject.Write(stoppy.Datas);
        }

        /// <summary>
        /// Starts the upload from the stop message; offset, size and progress are reset later, once
        /// the init reply is accepted.
        /// </summary>
        public void StartUpgradeNode()
        {
            _stateEafu = StateEafu.RequestStop;
            ProgressState();
        }

        /// <summary>
        /// Reads the whole file into Datas and decodes the 86-byte header at its start field by
        /// field with BinaryReader, which reads little-endian. The header's size field must equal
        /// the file length, so the image is sent as the complete file. A missing file returns false
        /// with Datas unchanged, and a file shorter than the header makes a read throw.
        /// </summary>
        private bool LoadFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            Datas = FixCF.ReadAllBytes(filePath);
            //Read the binary file into struct
            _header = new EafuImgHdrS();
            using (BinaryReader b = new BinaryReader(new MemoryStream(Datas)))
            {
                long length = b.BaseStream.Length;
                _header.magicNumber = b.ReadUInt32();
                _header.flags = b.ReadUInt32();
                _header.mac = b.ReadBytes(8);
                _header.version = b.ReadBytes(32);
                _header.imgType = b.ReadByte();
                _header.fIgnore = b.ReadBytes(3);
                _header.img_format_version = b.ReadUInt16();
                _header.min_eafu_version = b.ReadUInt16();
                _header.size = b.ReadUInt32();
                _header.header_size = b.ReadUInt32();
                _header.dest_offset = b.ReadUInt32();
                _header.iv = b.ReadBytes(16);
                _header.eafu_img_hdr_opt_type = b.ReadByte();
                _header.eafu_img_hdr_opt_len = b.ReadByte();

                if (Datas.Length != _header.size)
                {
                    _logger.Error("Invalid file");
                    return false;
                }

                // Version text ends at the first NUL; with none, all 32 characters are kept.
                Version = Encoding.ASCII.GetString(_header.version, 0, _header.version.Length);
                if (Version != null) Version = Version.Split('\0')[0];
                _logger.Notice("File loaded successfully: " + filePath + " Size: " + _header.size + " Version: " + Version);
            }
            return true;
        }

        /// <summary>
        /// Builds the 11-byte INIT_XFER message from the header: image type, header size divided by
        /// 8 (128 gives 16), total size, and minimum revision widened to 32 bits, with multi-byte
        /// fields written by BitConverter.
        /// </summary>
        private void eafu_init_xfer()
        {
            PlInitXferT xfer = new PlInitXferT();

            xfer.ImgType = _header.imgType;
            xfer.Size = _header.size;
            xfer.MinEafuRevision = _header.min_eafu_version;
            xfer.HeaderSzDiv8 = (byte) (_header.header_size >> 3);

            _stateEafu = StateEafu.SendingInit;
            _canOpenNode.OdNewFirmwareObject.Write(xfer.Datas);
        }

        /** 
        * Cancel the update, clean things !
        */

        public void Cancel()
        {
            // Only changes the state: a transfer already started still completes, but its callback
            // finds Canceled and does nothing further.
            _stateEafu = StateEafu.Canceled;
        }

        #region EafuPlMgm_t

        /// <summary>
        /// Base for outgoing messages: the payload is a byte array whose first byte is the message
        /// type, and subclasses create the array and set that type.
        /// </summary>
        private class EafuGenMsg
        {
            public byte[] Datas;

            public byte MsgType
            {
                get { return Datas[0]; }
                set { Datas[0] = value; }
            }
        }

        private class PlInitXferT : EafuGenMsg
        {
            public PlInitXferT()
            {
                Datas = new byte[11];
                MsgType = (byte) EafuMsgE.EAFU_MSG_INIT_XFER;
            }

            public byte ImgType
            {
                get { return Datas[(1)]; }
                set { Datas[(1)] = value; }
            }

            public byte HeaderSzDiv8
            {
                get { return Datas[(2)]; }
                set { Datas[(2)] = value; }
            }

            public uint Size
            {
                get { return (BitConverter.ToUInt32(Datas, 3)); }
                set { BitConverter.GetBytes(value).CopyTo(Datas, 3); }
            }

            public uint MinEafuRevision
            {
                get { return (BitConverter.ToUInt32(Datas, 7)); }
                set { BitConverter.GetBytes(value).CopyTo(Datas, 7); }
            }
        }

        private class PlXferStopT : EafuGenMsg
        {
            public PlXferStopT()
            {
                Datas = new byte[1];
                MsgType = (byte) EafuMsgE.EAFU_MSG_STOP_XFER;
            }
        }

        /// <summary>
        /// Layout: type at byte 0, offset low 16 bits at bytes 1 and 2, offset high byte at byte 3,
        /// and data at bytes 4 to 31.
        /// </summary>
        private class PlXferT : EafuGenMsg
        {
            public bool Valid;

            public PlXferT()
            {
                Datas = new byte[32];
                MsgType = (byte) EafuMsgE.EAFU_MSG_XFER;
            }

            public ushort Offsetl
            {
                get
                {
                    return (BitConverter.ToUInt16(Datas, 1));
                }
                set
                {
                    (BitConverter.GetBytes(value)).CopyTo(Datas, 1);
                }
            }

            public byte Offseth
            {
                get { return ((Datas[3])); }
                set { Datas[3] = value; }
            }

            /// <summary>
            /// Refuses a block longer than the 28-byte data area or reaching past the end of the
            /// source, leaving Valid false; otherwise it copies into bytes 4 onward.
            /// </summary>
            public void CopyDataFrom(Byte[] bytes, int index, int count)
            {
                // max 28 해당 byte의 Index가 얼마만큼 남아 있나   
                if (count > 28 || (bytes.Length - index) < count)
                {
                    return;
                }

                Array.Copy(bytes, index, Datas, 4, count);
                Valid = true;
            }
        }


        #endregion

        #region EafuPlXffer_t

        /// <summary>
        /// Reply read back from the firmware object: it is valid only when exactly 9 bytes long,
        /// with the last message type at byte 0, a signed error at bytes 1 to 4 and an answer at
        /// bytes 5 to 8. Error and Answer read the array directly, so callers check Valid first, as
        /// ProgressState does.
        /// </summary>
        private class EafuCmdResult
        {
            private Byte[] _datas;

            public EafuCmdResult(byte[] datas)
            {
                _datas = datas;
            }

            public Boolean Valid
            {
                get { return _datas != null && _datas.Length == 9; }
            }

            public byte LastMessageType
            {
                get { return (_datas[0]); }
            }

            public Int32 Error
            {
                get { return (BitConverter.ToInt32(_datas, 1)); }
            }

            public uint Answer
            {
                get { return (BitConverter.ToUInt32(_datas, 5)); }
            }
        }

        #endregion

        #region EafuImgHdrS

        /// <summary>
        /// Image header as decoded by LoadFile, which fills these fields one by one from the file
        /// in this order rather than by marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct EafuImgHdrS
        {
            public UInt32 magicNumber;
            public UInt32 flags;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] mac;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] version;

            public byte imgType;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] fIgnore;

            public UInt16 img_format_version;
            public UInt16 min_eafu_version;
            public UInt32 size;
            public UInt32 header_size;
            public UInt32 dest_offset;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] iv;

            public byte eafu_img_hdr_opt_type;
            public byte eafu_img_hdr_opt_len;
        };

        #endregion

        #region Eafu Message 

        /// <summary>
        /// Message type codes carried in byte 0 of each message, numbered 1 to 6 in declaration
        /// order; only INIT_XFER, XFER and STOP_XFER are built here.
        /// </summary>
        private enum EafuMsgE
        {
            EAFU_MSG_INIT_XFER = 0x01,
            EAFU_MSG_XFER,
            EAFU_MSG_GET_CURRENT_XFER_OFFSET,
            EAFU_MSG_STOP_XFER,
            EAFU_MSG_GET_STATE,
            EAFU_MSG_GET_VER
        }
        #endregion
    }
}
