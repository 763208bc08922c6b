/*
 * Drives the first PEAK USB CAN channel through the PCANBasic API. Init opens the channel at a bit
 * rate chosen from CanKbps. Send and read translate between the program's CanMsg and the library's
 * TPCANMsg. Every call targets the fixed handle PCAN_USBBUS1, so one instance owns that channel.
 * CanKbps takes effect only on the next Init, and errors are reported on the console rather than
 * thrown, except where noted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alpha.CompasPc.PeakCan;
using ZalmeMex.Features.CanBus;

namespace ZalmeMex.OsPlatform.Windows.PeakCan
{
    public class CanDriverPhyPCanUsb : ICanDriverPhy
    {
        public byte CANDriverId { get { return _mDriverId; } }
            
        /// <summary>
        /// Only read when the channel is opened. Changing it after Init has no effect until Init is
        /// called again.
        /// </summary>
        public uint CanKbps
        {
            get { return _canKbps; }
            set { _canKbps = value; }

        }

        public bool Init()
        {
            return InitPeakUsb();
        }

        public void Stop()
        {
            PCANBasic.Uninitialize((int)TPCANHandle.PCAN_USBBUS1);
        }

        /// <summary>
        /// Maps the rate to a baud constant: 250 and 500 select their own settings, and any other
        /// value, such as 1000, falls back to 125K. The guard flag makes a nested call return false
        /// instead of reopening. Exceptions, for example from a missing driver library, are caught
        /// and reported as failure.
        /// </summary>
        bool InitPeakUsb()
        {
            if (_tryingToInit) return false;  // cut possible recursive calls
            _tryingToInit = true;

            bool fResult;

            try
            {
                TPCANBaudrate KBPsSpeed = TPCANBaudrate.PCAN_BAUD_125K;
                if (_canKbps == 250)
                    KBPsSpeed = TPCANBaudrate.PCAN_BAUD_250K;
                else if (_canKbps == 500)
                    KBPsSpeed = TPCANBaudrate.PCAN_BAUD_500K;

                TpcanStatus status = PCANBasic.Initialize((int) TPCANHandle.PCAN_USBBUS1, KBPsSpeed);

                //Activate Channel detection
                UInt32 iBuffer = (UInt32)1;
                // Channel identification is switched on whether or not the initialisation
                // succeeded.
                PCANBasic.SetValue((int)TPCANHandle.PCAN_USBBUS1, TPCANParameter.PCAN_CHANNEL_IDENTIFYING, ref iBuffer, 1);

                if (status != TpcanStatus.PCAN_ERROR_OK)
                {
                    StringBuilder strError = new StringBuilder(256);
                    PCANBasic.GetErrorText(status, 0x00, strError);
                    Console.WriteLine("PCAN_USB.Init error: {0}", strError.ToString());
                    fResult = false;
                }
                else
                {
                    _mDriverId = 0;
                    fResult = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("PCAN_USB.Init error: {0}", e.Message);
                fResult = false;
            }

            _tryingToInit = false;
            return fResult;
        }

        /// <summary>
        /// bufId is ignored. The frame type is extended or RTR when it matches those codes, and
        /// standard otherwise. The data array is handed over as is, with LEN giving the valid
        /// bytes. A failed write prints the library's error text, resets the channel and returns
        /// -1.
        /// </summary>
        public int SendCanMsg(CanMsg canmsg, byte bufId)
        {
            // Basic message sending
            TpcanStatus stsResult;
            StringBuilder strBuff = new StringBuilder(256);

            var pcanmsg = new TPCANMsg();
            pcanmsg.ID = canmsg.Id;
            if (canmsg.MsgType == CanMsg.MsgtypeExtended)
                pcanmsg.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_EXTENDED;
            else if (canmsg.MsgType == CanMsg.MsgtypeRtr)
                pcanmsg.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_RTR;
            else
                pcanmsg.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_STANDARD;
            pcanmsg.LEN = canmsg.Length;
            pcanmsg.DATA = canmsg.Data;

            // The message is sent to the configured hardware
            stsResult = PCANBasic.Write((int)TPCANHandle.PCAN_USBBUS1, ref pcanmsg);

            if (stsResult != TpcanStatus.PCAN_ERROR_OK)
            {
                PCANBasic.GetErrorText(stsResult, 0, strBuff);
                Console.WriteLine(strBuff.ToString());
                PCANBasic.Reset((int)TPCANHandle.PCAN_USBBUS1);
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Null entries are skipped, and per-message results are ignored, so the method returns 1
        /// whatever happened. The 1 ms pause follows each message from index 1 on: for three
        /// messages it is send, send, pause, send, pause.
        /// </summary>
        public int SendCanMsgs(CanMsg[] canMsgs, byte bufId)
        {
            for (var i = 0; i < canMsgs.Length; i++)
            {
                if (canMsgs[i] != null)
                {
                    SendCanMsg(canMsgs[i], 1);
                }

                if (i > 0)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            return 1;
        }

        /// <summary>
        /// Drains the receive queue until a read yields nothing. It returns null, not an empty
        /// list, when no frame was read. A non-classic frame also returns -1, which ends the drain
        /// even if more frames are queued.
        /// </summary>
        public List<CanMsg> ReadCanMsgs()
        {
            int iRxStatus;

            List<CanMsg> canMsgs = null;

            // We read the queue looking for messages. 
            // Quit when there are no more messages.
            do
            {
                CanMsg msg = null;
                
                // We execute the "Read" function of the PCANBasic
                iRxStatus = ReadCanMsg(out msg);
                if (iRxStatus >= 0)
                {
                    if (canMsgs == null)
                    {
                        canMsgs = new List<CanMsg>();
                    }
                    canMsgs.Add(msg);
                }
            }
            while ((iRxStatus > 0));
            return canMsgs;
        }

        /// <summary>
        /// Returns 1 with a new CanMsg for standard, extended or RTR frames. Otherwise it returns
        /// -1 with canMsg null. An empty queue is silent, and other read errors print their text.
        /// Length bytes are copied, so the target Data buffer must hold that many.
        /// </summary>
        public int ReadCanMsg(out CanMsg canMsg)
        {
            canMsg = null;
            TpcanStatus stsResult;
            TPCANMsg pcanmsg;
            StringBuilder strBuff = new StringBuilder(256);

            stsResult = PCANBasic.Read((int)TPCANHandle.PCAN_USBBUS1, out pcanmsg);
            if (stsResult == TpcanStatus.PCAN_ERROR_OK)
            {
                if ((pcanmsg.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_EXTENDED) || (pcanmsg.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_STANDARD) || (pcanmsg.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_RTR))
                {
                    canMsg = CanMsg.CreateFactory();
                    canMsg.Id = pcanmsg.ID;
                    canMsg.MsgType = (Byte)pcanmsg.MSGTYPE;
                    canMsg.Length = pcanmsg.LEN;
                    for (int i = 0; i < canMsg.Length; i++)
                    {
                        canMsg.Data[i] = pcanmsg.DATA[i];
                    }
                    return 1;
                }
                else
                {
                    // CAN FD message arrived
                    // We don't care about it. This Interface doesn't support CAN FD
                    return -1;
                }
            }
            else if (stsResult != TpcanStatus.PCAN_ERROR_QRCVEMPTY)
            {
                PCANBasic.GetErrorText(stsResult, 0, strBuff);
                Console.WriteLine(strBuff.ToString());
            }
            return -1;
        }

        public void GetEflgCounter(ref int rx0Ovr, ref int rx1Ovr, ref int txb0, ref int txep, ref int rxep, ref int txwar, ref int rxwar, ref int ewarn)
        {
        }

        /// <summary>
        /// Reports fixed values: the bus is marked OK with zero counts and load.
        /// </summary>
        public void GetStatistics(out byte canOk, out int sentCounter, out int receivedCounter, out float cpuUsage)
        {
            canOk = 1;
            sentCounter = 0;
            receivedCounter = 0;
            cpuUsage = 0;
        }

        public CanDriverPhyPCanUsb()
        {
			_canKbps = 125;
        }

        private byte _mDriverId;
        private uint _canKbps;
        private bool _tryingToInit;
    }
}
