/*
 * Polls RS485 access-control readers over a shared serial line using framed request/reply
 * exchanges. Readers register into a list, and each GetFirstAddressForAll pass walks that list
 * under its lock. For each reader it asks the node for a card number, passes any nonzero one to
 * the reader, and sends any pending beep or red/green LED request. Every exchange goes through
 * GbpSendInformationMessage, which frames the data, takes exclusive access on the shared
 * LowLevelSerialDriver, writes, then reads back and checks a reply. One instance lives in a static
 * field until the last reader unregisters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Serial
{
    public class GemplusBlockProtocolOverSerial
    {
        private readonly LowLevelSerialDriver _serialDriver;
        private readonly CompasGlobals _compasGlobals;

        /// <summary>
        /// Created on first request and reset to null when the last reader unregisters, so the next
        /// GetGemplusBlockProtocolDriver call builds a new instance with fresh sequence bytes.
        /// </summary>
        private static GemplusBlockProtocolOverSerial _myDriver;
        private readonly List<AccessControlGemproxNodeSerial> _remoteAddressToRead;
        
        /// <summary>
        /// One toggle byte per node, indexed by nodeAddress - 1, so usable addresses are 1 to 15.
        /// Each starts at 0x40 and flips after each write, so consecutive frames to one node carry
        /// 0x40, 0x00, 0x40 and so on.
        /// </summary>
        private readonly byte[] _sequence;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GemplusBlockProtocolOverSerial GetGemplusBlockProtocolDriver(
            CompasGlobals compasGlobals)
        {
            return _myDriver ??
                   (_myDriver = new GemplusBlockProtocolOverSerial(compasGlobals));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsGemplusBlockProtocolDriverCreated()
        {
            return _myDriver != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private GemplusBlockProtocolOverSerial(CompasGlobals compasMonitoringGlobals)
        {
            _remoteAddressToRead = new List<AccessControlGemproxNodeSerial>();
            _sequence = new byte[] {0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40,
                0x40, 0x40, 0x40, 0x40, 0x40, 0x40};

            _compasGlobals = compasMonitoringGlobals;

            // The low-level driver is stored in the globals, so every user of that port competes
            // for the same exclusive-access flag.
            _serialDriver = LowLevelSerialDriver.CreateOrGetSerialMaster(compasMonitoringGlobals);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterMyAccessControl(AccessControlGemproxNodeSerial reader)
        {
            lock (_remoteAddressToRead)
            {
                // Contains makes a repeated registration of the same reader a no-op.
                if (!_remoteAddressToRead.Contains(reader))
                    _remoteAddressToRead.Add(reader);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnRegisterMyAccessControl(AccessControlGemproxNodeSerial reader)
        {
            lock (_remoteAddressToRead)
            {
                if (_remoteAddressToRead.Contains(reader))
                    _remoteAddressToRead.Remove(reader);

                if (_remoteAddressToRead.Count == 0)
                {
                    _myDriver = null;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetFirstAddressForAll()
        {
            uint nic;

            lock (_remoteAddressToRead)
            {
                foreach (
                    AccessControlGemproxNodeSerial ts in _remoteAddressToRead)
                {
                    // Each reader has its own try, so a timeout or bad reply from one node is
                    // logged and counted against that reader, and the loop carries on with the
                    // next reader.
                    try
                    {
                        nic = GetFirstCard(ts.InfoRs485.Rs485Address);
                        // Zero means no card was reported, so a card number of 0 cannot be told
                        // apart from no card.
                        if (nic != 0)
                        {
                            ts.RequestAccess(nic);
                        }
                        // A pending beep, red or green time is cleared only after its send reports
                        // success, so a failed request is retried on the next poll.
                        if (ts.BeepTime != 0 && SendBeep(
                            ts.InfoRs485.Rs485Address, ts.BeepTime))
                        {
                            ts.BeepTime = 0;
                        }
                        // Red and green differ only in the second sequence argument: 2 for red and
                        // 1 for green. Both use first sequence 1 with duration 0.
                        if (ts.RedTime != 0 && SequenceLed(
                            ts.InfoRs485.Rs485Address, 1, 0, 2, ts.RedTime))
                        {
                            ts.RedTime = 0;
                        }
                        if (ts.GreenTime != 0 && SequenceLed(
                            ts.InfoRs485.Rs485Address, 1, 0, 1, ts.GreenTime))
                        {
                            ts.GreenTime = 0;
                        }
                        // Reached only when every exchange above completed without throwing.
                        ts.RemoveErrorToReader();
                    }
                    catch(Exception e)
                    {
                        _compasGlobals.Debug.DebugStringsExceptions.AddException(e);
                        ts.AddErrorToReader();
                    }
                }
            } 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SendBeep(byte nodeAddress, byte numberOf50Ms)
        {
            var message = new byte[] {0x33, numberOf50Ms};
            byte[] result = GbpSendInformationMessage(nodeAddress, message);

            // A 5-byte reply is 3 header bytes, one data byte and the check byte, so its length
            // byte is 1.
            return result.Length == 5;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetFirstCard(byte nodeAddress)
        {
            byte[] result;

            result = GbpSendInformationMessage(nodeAddress, new byte[] { 0xE2, 0x01 });

            // Byte 3 is the first data byte of the reply. When it and the next three match, the
            // card number is read from bytes 9 to 12 in machine byte order; a shorter reply makes
            // BitConverter throw, and the caller's catch handles that.
            if (result[3] == 0 && result[4] == 0x3b && result[5] == 0x87 && result[6] == 0x01)
            {
                return BitConverter.ToUInt32(result, 9);
            }
            return 0;


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SequenceLed(byte nodeAddress,
            byte seq1, byte durationSeq1,
            byte seq2, byte durationSeq2)
        {
            byte[] result;

            result = GbpSendInformationMessage(nodeAddress, new byte[]
                {0xE1, 0x20, seq1, seq2, durationSeq1, durationSeq2, 0x11});

            // The reply is not inspected, so any exchange that returns without throwing counts as
            // success.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] GbpSendInformationMessage(byte nodeAddress, byte[] data)
        {
            var dataLength = data.Length;

            // For payloads of 256 bytes or more, the length byte holds the excess and bit 0x01 of
            // the second byte marks the overflow. For example, 300 data bytes give lc 44 with 0x01
            // set.
            int lc = dataLength < 256 ? dataLength : (dataLength - 256);
            // The frame is NAD, control byte, length, data, then the check byte, so it is 4 bytes
            // longer than the data. A beep gives [NAD, seq, 2, 0x33, n, lrc].
            int lm = 4 + dataLength;

            var logData = new byte[lm];

            logData[0] = GetNad(nodeAddress);
            logData[1] = (byte) (_sequence[nodeAddress - 1] 
                | (byte)(dataLength != lc ? 0x01 : 0x00));
            logData[2] = (byte)lc;
            Array.Copy(data, 0, logData, 3, dataLength);
            // The check byte goes into the last slot, which Array.Copy left at zero.
            AddCrcToByteArray(ref logData);

            try
            {
                // Waits so that at least 200 ms separate this exchange from the last release of
                // the port.
                if (_serialDriver.GetExclusiveAccess(200))
                {
                    _serialDriver.Write(logData);
                    // The toggle flips only after Write returns, so if Write throws, the next
                    // frame reuses the same value.
                    _sequence[nodeAddress - 1] ^= 0x40;
                    System.Threading.Thread.Sleep( 100 );

                    var response = new List<byte>();
                    // The first 4 bytes are NAD, control, length and one more byte, and the length
                    // byte then gives how many more follow, making 4 + length in all. If 4 bytes
                    // do not arrive, ReadBytesIfAtLeast returns null and AddRange throws.
                    response.AddRange( _serialDriver.ReadBytesIfAtLeast( 4 ) );
                    // A reply whose first byte is not nodeAddress falls through to the "Serial
                    // port Busy" exception below.
                    if (response[0] == nodeAddress)
                    {
                        if (response[2] != 0) //Donnees
                            response.AddRange(_serialDriver.ReadBytesIfAtLeast(response[2]));

                        var respBytes = response.ToArray();

                        if (CheckCrc(respBytes))
                        {
                            return respBytes;
                        }
                        else
                        {
                            throw new Exception("CRC Error");
                        }
                    }
                }
                throw new Exception("Serial port Busy");
            }
            finally
            {
                // Also stamps the release time that the 200 ms spacing on the next exchange is
                // measured from.
                _serialDriver.ReleaseExlusiveAccess();
            }
        }

      

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte GetNad(byte nodeAddress)
        {
            // Puts the node address in the high nibble, so node 3 gives 0x30.
            return (byte)(nodeAddress << 4);
        }

        ///<summary>
        /// calcule et ajoute le crc dans un tableau de byte.
        ///</summary>
        ///<param name="data">data byte[]  data + Lrc dans le meme tableau</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddCrcToByteArray(ref byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            byte lrc = 0x00;

            int len = data.Length;
            // XOR of every byte except the last. Example: 0x30, 0x40, 0x02, 0x33, 0x05 give 0x70,
            // 0x72, 0x41, then 0x44, which is written to the last byte.
            for (int i = 0; i < len - 1; i++)
            {
                lrc = (byte)(lrc ^ data[i]);
            }
            data[len - 1] = lrc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CheckCrc(byte[] data)
        {
            byte previousLrc = data[data.Length - 1];

            // Recomputes into the same array and overwrites the received check byte, then compares
            // against the saved copy. When the two match, the array ends up unchanged.
            AddCrcToByteArray(ref data);

            bool areLrcIdentical = previousLrc == data[data.Length - 1];
            return areLrcIdentical;
        }
    }
}
