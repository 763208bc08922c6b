/*
 * Holds a CANopen dictionary entry whose value is a byte string too long for one frame, moved by
 * SDO segmented transfer in both the client and server roles. A client read goes StartRefresh,
 * then ProcessServerInitiateUploadResponse, then one ProcessServerUploadSegmentResponse per
 * segment. A client write goes Write (queue), then WriteStart, then
 * ProcessServerInitiateDownloadResponse and ProcessServerDownloadSegmentResponse per
 * acknowledgement. As a server it serves uploads from CoEntBytes and collects downloads into
 * TempByteArray. TempByteArray, IndexTempByteArray and Toggle are shared by every transfer, so one
 * entry carries one transfer at a time; finished data replaces CoEntBytes and is read back as
 * ASCII text.
 */
using System;
using System.Text;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.CanOpen.OdEntries
{
    public class OdEntSegmented : OdEntBase, IEntryString, IEntry /* string */
    {
        /// <summary>
        /// Stored value, replaced as a whole by a finished upload or download or by EmulValue;
        /// Length reports 0 while it is null.
        /// </summary>
        public byte[] CoEntBytes;
        /// <summary>
        /// Read position in CoEntBytes while serving an upload; AnswerClientInitiateUploadRequest
        /// rewinds it to 0.
        /// </summary>
        public int IndexCoEntBytes;

        /// <summary>
        /// Compared against TimeMsSinceLastRequest by DidNotReceivedInitialAnswer.
        /// </summary>
        public int TimeoutMillisecond;
        /// <summary>
        /// Size limit for incoming transfers; 0 disables the check in ExceedsMaxLength.
        /// </summary>
        public uint MaxLength;
        /// <summary>
        /// Working buffer: the outgoing data of a client write, or the receive buffer of an upload
        /// or download; null when no transfer holds it.
        /// </summary>
        public byte[] TempByteArray;
        /// <summary>
        /// Next byte position in TempByteArray; a value of 0 also marks the first segment, which
        /// resets Toggle.
        /// </summary>
        public int IndexTempByteArray;
        /// <summary>
        /// SDO toggle bit, flipped on each segment after the first.
        /// </summary>
        public bool Toggle;
        /// <summary>
        /// Set by Write and cleared on completion or termination; Write refuses new data once
        /// segments are moving.
        /// </summary>
        public bool IsWriting;
        public bool IsReading;

        public OdEntSegmented(CanOpenNode canOpenNode, string key, UInt16 anIndex, byte aSubIndex, uint aMaxLength, int aRefreshTimeMilliseconds, int timeout)
            : this(canOpenNode, key, anIndex, aSubIndex, aMaxLength, aRefreshTimeMilliseconds)
        {
            TimeoutMillisecond = timeout; // if a SDO request is not answerd within this delay, the next request is sent
        }

        public OdEntSegmented(CanOpenNode canOpenNode, string key, UInt16 anIndex, byte aSubIndex, uint aMaxLength, int aRefreshTimeMilliseconds)
            : base(canOpenNode, key, anIndex, aSubIndex, aRefreshTimeMilliseconds)
        {
            TimeoutMillisecond = 1000; // if a SDO request is not answerd within this delay, the next request is sent
            this.MaxLength = aMaxLength;
            IsWriting = false;
            if (TheCanOpenNode != null) // only if a node is specified
            {
                if (TheCanOpenNode.InfoCo.Emulated) // we are on an emulated node
                {
                    // An emulated node starts with a fixed placeholder text already marked Valid.
                    EmulValue("Not Emulated");
                }
            }
        }

        public override uint Length
        {
            get
            {
                if (CoEntBytes == null) return 0;
                return (uint)CoEntBytes.Length;
            }
        }

        public override bool DidNotReceivedInitialAnswer
        {
            // With the default 1000 ms, a request still not answered with a valid value after 1200
            // ms reports true.
            get { return !Valid && TimeMsSinceLastRequest > TimeoutMillisecond; }
        }

        #region client write segmented

        /// <summary>
        /// Server side of a client write announcing coMsgSdoValue bytes. Too large: the buffer is
        /// cleared and the method returns without a reply. Otherwise a buffer of exactly that size
        /// is allocated and acknowledged with toggle false.
        /// </summary>
        public override void AnswerClientInitiateDownloadRequest(uint coMsgSdoValue)
        {
            if (ExceedsMaxLength(coMsgSdoValue))
            {
                TempByteArray = null;
                IndexTempByteArray = 0;
                if (Logger.IsFullDebug) LogDebug("DOWNLOAD SIZE " + coMsgSdoValue + " ABOVE MAX " + MaxLength);
                return;
            }

            TempByteArray = new byte[coMsgSdoValue];
            IndexTempByteArray = 0;

            Toggle = false;
            CanMsg ackFrame = CanOpenMsg.SdoResponseWriteSegmentedFrameGetNext(TheCanOpenNode.MyNodeId, Toggle);
            TheCanOpenNode.SendCanMsg(ackFrame, true);
        }

        #endregion

        #region client read segmented

        // A node is responding to a client request
        public override void ProcessServerInitiateUploadResponse(uint value)
        {
            // Clears any earlier abort code before the new transfer starts.
            SdoAbortErrorCode = 0;

            if (ExceedsMaxLength(value))
            {
                if (Logger.IsFullDebug) LogDebug("UPLOAD SIZE " + value + " ABOVE MAX " + MaxLength);
                ProcessServerInitiateUploadResponseAbort(0x06070012u); // data length too high
                return;
            }

            // Sized to the announced length; segment copying stops at its end.
            TempByteArray = new byte[value];
            IndexTempByteArray = 0;

            Toggle = false;

            CanMsg ackFrame = CanOpenMsg.SdoRequestReadSegmentedFrameGetNext(TheCanOpenNode.MyNodeId, Toggle); // Request first segment
            // Called before each request is sent, as in every other send path of this class.
            TheCanOpenNode.NewSdoRequest(this);
            TheCanOpenNode.SendCanMsg(ackFrame, true); // Send to server node (i.e NodeId = 0)
        }

        /// <summary>
        /// Any abort clears Valid, stamps LastUpdateTime, drops the transfer state and then
        /// notifies OnSdoAbort.
        /// </summary>
        public override void ProcessServerInitiateUploadResponseAbort(uint errorCode) // Data invalid because some error code
        {
            // Only this code also raises WriteError.
            if (errorCode == 0x06070010u)
                WriteError = true;

            SdoAbortErrorCode = errorCode;
            Valid = false;
            LastUpdateTime = TimeMgr.CachedTickCount;
            
            if (Logger.IsFullDebug)
                LogDebug("NODE ABORTED");

            TerminateSegmentTransmission();

            if (OnSdoAbort != null)
                OnSdoAbort();
        }

        #endregion

        #region server upload segmented

        /// <summary>
        /// Announces the full CoEntBytes length and rewinds IndexCoEntBytes so the following
        /// segment requests start at byte 0; CoEntBytes must not be null here.
        /// </summary>
        public override void AnswerClientInitiateUploadRequest()
        {
            CanMsg ackFrame = CanOpenMsg.SdoResponseReadNonExpedited(TheCanOpenNode.MyNodeId, IndexSubIndex, (uint)CoEntBytes.Length);
            IndexCoEntBytes = 0;
            TheCanOpenNode.SendCanMsg(ackFrame, false); // Send to client e.g NodeId != 0
        }

        public void AnswerClientUploadSegmentRequest(CanOpenMsg coMsg) // Send segments to client request
        {
            // The first segment request resets the toggle to false; each later one flips it.
            if (IndexCoEntBytes == 0)
            {
                SdoAbortErrorCode = 0;
                Toggle = false;
            }
            else
            {
                Toggle = !Toggle;
            }

            var remains = CoEntBytes.Length - IndexCoEntBytes;
            if (remains < 0) return;
            // At most 7 data bytes fit a frame; the last one is flagged complete. For 17 bytes the
            // segments carry 7, 7 and 3, the third complete. An empty CoEntBytes yields one empty
            // completed frame.
            var TransferCompleted = remains <= 7;
            var bytesToBeSent = Math.Min(remains, 7);
            var ackFrame = CanOpenMsg.SdoResponseReadSegmentedResponseFrame(TheCanOpenNode.MyNodeId, Toggle, CoEntBytes,
                IndexCoEntBytes, bytesToBeSent, TransferCompleted);
            IndexCoEntBytes += bytesToBeSent;

            TheCanOpenNode.SendCanMsg(ackFrame, true); // Send to client e.g NodeId != 0

            if (Logger.IsFullDebug) LogDebug("UPLOAD SENDING:" + IndexCoEntBytes + "/" + CoEntBytes.Length);
            if (TransferCompleted && Logger.IsFullDebug) LogDebug("UPLOAD SENDING COMPLETED");
        }

        #endregion

        private bool ExceedsMaxLength(uint size)
        {
            // With MaxLength 64, a size of 64 passes and 65 exceeds.
            return MaxLength > 0 && size > MaxLength;
        }

        public void LogDebug(string msg)
        {
            Logger.Debug(CanOpenNode.LogString(msg, (uint)TheCanOpenNode.MyNodeId, IndexSubIndex));
        }

        #region server write segmented

        public override void ProcessServerInitiateDownloadResponse()
        {
            // The acknowledgement of the initiate request triggers sending the first segment.
            ProcessServerDownloadSegmentResponse();
        }

        public void ProcessServerDownloadSegmentResponse()
        {
            // Toggle is updated before the IsWriting check, so it changes even when nothing is
            // sent.
            if (IndexTempByteArray == 0)
            {
                SdoAbortErrorCode = 0;
                Toggle = false;
            }
            else
            {
                Toggle = !Toggle;
            }

            if (!IsWriting) return;

            var remains = TempByteArray.Length - IndexTempByteArray;
            // Reached on the acknowledgement of the last segment, when no bytes remain; this is
            // where the write is reported finished.
            if (remains <= 0)
            {
                IsWriting = false;
                CounterResponse++;
                if (Logger.IsFullDebug) LogDebug("Segmented Download Completed");
                TheCanOpenNode.SegmentedTransferComplete();
                if (OnWriteFinished != null) OnWriteFinished();
                return;
            }
            // Same 7-byte slicing as the upload server path.
            var TransferCompleted = remains <= 7;
            var bytesToBeSent = Math.Min(remains, 7);
            var reqFrame = CanOpenMsg.SdoRequestWriteFrameSegmented(TheCanOpenNode.MyNodeId, Toggle, TempByteArray, IndexTempByteArray, bytesToBeSent, TransferCompleted);
            IndexTempByteArray += bytesToBeSent;
            if (Logger.IsFullDebug) LogDebug("Tx Down Seg Send: " + IndexTempByteArray + "/" + TempByteArray.Length + " Msg: " + reqFrame);
            TheCanOpenNode.NewSdoRequest(this);
            TheCanOpenNode.SendCanMsg(reqFrame, true);
        }

        #endregion

        #region server read segmented

        public void ProcessServerUploadSegmentResponse(byte[] array) // Receive
        {
            // Frames must be 8 bytes; a null buffer means no upload is in progress.
            if (array.Length != 8) return;
            if (TempByteArray == null) return;

            // The first request went out with toggle false, so the request for the second segment
            // carries true.
            Toggle = !Toggle;
            var IsLastSegment = ((array[0] & 0x01) == 0x01);// c=1: No more segments
            // Bits 1 to 3 count unused bytes, so 7 - n bytes are copied from byte 1 on; a first
            // byte of 0x0B gives c=1 and n=5, copying two bytes.
            var numSeg = (array[0] >> 1) & 0x07; // in d=0, n=0 illegal, in d=1, n represent nom of unused bytes

            // Copying is clamped to the buffer end, so bytes past the announced size are dropped.
            for (var i = 1; i <= 7 - numSeg; i++)
                if (i < array.Length && IndexTempByteArray < TempByteArray.Length)
                {
                    TempByteArray[IndexTempByteArray] = array[i];
                    IndexTempByteArray++;
                }

            if (Logger.IsFullDebug) Logger.Debug("RX Seg Upload: " + IndexTempByteArray + "/" + TempByteArray.Length);

            // Finishes on c=1 or a full buffer; a short transfer leaves trailing zero bytes, which
            // GetEntryAsString cuts off.
            if (IsLastSegment || IndexTempByteArray == TempByteArray.Length) // c=1, this was the last segment
            {
                Valid = true;
                CoEntBytes = TempByteArray;
                TempByteArray = null;
                UpdateReceived = true;
                LastUpdateTime = TimeMgr.CachedTickCount;
                if (Logger.IsFullDebug) LogDebug("UPLOAD RECEIVING COMPLETED");
                CounterResponse++;
                IsReading = false;

                // OnReadFinished runs before the node is told the segmented transfer is complete.
                if (OnReadFinished != null) OnReadFinished();
                TheCanOpenNode.SegmentedTransferComplete();
                return;
            }
            var reqFrame = CanOpenMsg.SdoRequestReadSegmentedFrameGetNext(TheCanOpenNode.MyNodeId, Toggle);
            if (Logger.IsFullDebug) LogDebug("TX Seg Upload get next");
            TheCanOpenNode.NewSdoRequest(this);
            TheCanOpenNode.SendCanMsg(reqFrame, true);
        }

        #endregion

        /// <summary>
        /// Server side of a client write: each segment is copied into the buffer and acknowledged,
        /// including the last, before the completion check.
        /// </summary>
        public void ProcessClientDownloadSegmentRequest(byte[] array) // Download segments from client request - Receiving from client
        {
            if (array.Length != 8) return;
            if (TempByteArray == null) return;

            if(IndexTempByteArray==0)
                Toggle = false;
            else
            {
                Toggle = !Toggle;
            }

            var IsLastSegment = ((array[0] & 0x01) == 0x01);// c=1: No more segments
            var numSeg = (array[0] >> 1) & 0x07; // in d=0, n=0 illegal, in d=1, n represent nom of unused bytes
            for (var i = 1; i <= (7 - numSeg); i++) // if numSeg=0 all bytes are used, if numSeg=7 just one is used
                if (i < array.Length && IndexTempByteArray < TempByteArray.Length)
                {
                    TempByteArray[IndexTempByteArray] = array[i];
                    IndexTempByteArray++;
                }

            if (Logger.IsFullDebug) Logger.Debug("DOWNLOAD RECEIVING:" + IndexTempByteArray + "/" + TempByteArray.Length);
            var ackFrame = CanOpenMsg.SdoResponseWriteSegmentedFrameGetNext(TheCanOpenNode.MyNodeId, Toggle);
            TheCanOpenNode.SendCanMsg(ackFrame, true);
                
            if (IsLastSegment || IndexTempByteArray == TempByteArray.Length) // c=1, this was the last segment
            {
                Valid = true;
                CoEntBytes = TempByteArray;
                TempByteArray = null;
                if (OnWriteFinished != null) OnWriteFinished();
                if (Logger.IsFullDebug) Logger.Debug("DOWNLOAD RECEIVING COMPLETED");
            }
        }

        /// <summary>
        /// Needs TheCanOpenNode and its manager, as does every logging call in this class.
        /// </summary>
        public Log.CircularLog Logger
        {
            get { return TheCanOpenNode.CanOpenMgr.Logger; }
        }

        /// <summary>
        /// Drops transfer state only; CoEntBytes and Valid are left as they were.
        /// </summary>
        public void TerminateSegmentTransmission()
        {
            TempByteArray = null;
            IndexTempByteArray = 0;
            IsWriting = false;
            IsReading = false;
            TheCanOpenNode.SegmentedTransferComplete();
        }

        public bool Write(byte[] newValue)
        {
            if (TheCanOpenNode == null) return false;
            if (TheCanOpenNode.CanOpenMgr == null) return false;

            // The queue is capped at 100 waiting entries; beyond that Write returns false.
            if (TheCanOpenNode.EntriesToWrite.Count >= 100) return false;

            // The buffer is set and IsWriting raised before queuing, so the transfer uses it when
            // WriteStart runs. A second Write before then replaces the data; once segments are
            // moving in either direction, Write is refused.
            if (IsReading || (IsWriting && IndexTempByteArray > 0)) return false;
            TempByteArray = newValue;
            IndexTempByteArray = 0;
            IsWriting = true;

            lock (TheCanOpenNode.EntriesListLock)
            {
                TheCanOpenNode.EntriesToWrite.Enqueue(this);
                return true;
            }
        }

        /// <summary>
        /// Stamps the busy and wait ticks even when there is no buffer, then sends the initiate
        /// request with the total length; CounterRequest counts only sends that succeed.
        /// </summary>
        public override bool WriteStart()
        {
            if (Logger.IsFullDebug) LogDebug("STARTING DOWNLOAD: " + (TempByteArray == null ? 0 : TempByteArray.Length) + "bytes");
            TheCanOpenNode.BusyOdEntSegmentedTickStart = TimeMgr.CachedTickCount;
            ResetWaitTick();
            if (TempByteArray == null) return false;

            var reqFrame = CanOpenMsg.SdoRequestWriteSegmented(TheCanOpenNode.MyNodeId, Index, SubIndex, (uint)TempByteArray.Length);
            if (Logger.IsFullDebug) LogDebug("SDO Seg start write");
            if(TheCanOpenNode.SendCanMsg(reqFrame, true))
            {
                CounterRequest++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears UpdateReceived and ManualReadRequired and sets IsReading, which blocks Write
        /// until the read ends or is terminated; the server's reply arrives at
        /// ProcessServerInitiateUploadResponse.
        /// </summary>
        public override void StartRefresh()
        {
            if (TheCanOpenNode == null) return;
            if (TheCanOpenNode.CanOpenMgr == null) return;
            UpdateReceived = false;
            ManualReadRequired = false;

            IsReading = true;

            ResetWaitTick();
            TheCanOpenNode.BusyOdEntSegmentedTickStart = TimeMgr.CachedTickCount;
            var reqFrame = CanOpenMsg.SdoRequestRead(TheCanOpenNode.MyNodeId, Index, SubIndex); // Request long string
            TheCanOpenNode.SendCanMsg(reqFrame, true);
            if (Logger.IsFullDebug) LogDebug("Start Read Segmented");
            CounterRequest++;
            LastRequestTime = TimeMgr.CachedTickCount;
        }

        /// <summary>
        /// Decodes as ASCII up to the first zero byte, or "" when not Valid; bytes 'A','B',0,'C'
        /// give "AB". Text set by EmulValue is UTF-8, so non-ASCII characters come back as '?'.
        /// </summary>
        public string GetEntryAsString()
        {
            var s = "";
            if (Valid && CoEntBytes != null)
            {
                var len = CoEntBytes.Length;
                for (var i = 0; i < len; i++)
                {
                    if (CoEntBytes[i] == 0)
                    {
                        len = i;
                    }
                }
                s = Encoding.ASCII.GetString(CoEntBytes, 0, len);
            }
            return s;
        }

        public void EmulValue(string newValue)
        {
            CoEntBytes = Encoding.UTF8.GetBytes(newValue);
            Valid = true;
        }

        public override string ToString()
        {
            return GetEntryAsString();
        }

        #region IEntry impl

        /// <summary>
        /// Every IEntry getter returns the same decoded string.
        /// </summary>
        public override string GetString
        {
            get { return GetEntryAsString(); }
        }

        public override object GetObject
        {
            get { return GetEntryAsString(); }
        }

        public override string ValueString
        {
            get { return GetEntryAsString(); }
        }

        public override object Obj
        {
            get { return GetEntryAsString(); }
        }

        public string Value
        {
            get { return GetEntryAsString(); }
        }

        #endregion

    }
}
