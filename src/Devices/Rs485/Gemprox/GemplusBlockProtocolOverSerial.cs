/*
 * Polls card readers on a shared RS485 serial line with framed block messages, using one
 * process-wide instance at a time. Readers are added to a list, and GetFirstAddressForAll walks
 * that list: it asks each reader for a card, forwards any card id, then sends pending beep and LED
 * commands. Every exchange goes through GbpSendInformationMessage, which builds a frame, takes
 * exclusive access to the low-level serial driver, writes, waits, reads the reply and checks its
 * XOR checksum. A per-address block bit in _sequence flips after each write. Removing the last
 * reader drops the shared instance, so the next GetGemplusBlockProtocolDriver call builds a fresh
 * one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZalmeMex.Features.SerialBus;

namespace ZalmeMex.Devices.Rs485.Gemprox
{
    public class GemplusBlockProtocolOverSerial
    {
        private readonly LowLevelSerialDriver _serialDriver;
        private readonly Monitoring.CompasGlobals _compasGlobals;
        private static GemplusBlockProtocolOverSerial _myDriver;
        private readonly List<AccessControlGemproxNodeSerial> _remoteAddressToRead;
        /// <summary>
        /// One block byte per node address, indexed by address minus 1, so only addresses 1 to 15
        /// fit; each starts at 0x40 and alternates with 0x00 after every write to that address.
        /// </summary>
        private readonly byte[] _sequence; // need to keep the sequence per address;

        public static GemplusBlockProtocolOverSerial GetGemplusBlockProtocolDriver(SerialMgr serialMgr)
        {
            // Creates the shared instance on the first call; later calls return it and ignore
            // their serialMgr argument.
            return _myDriver ?? (_myDriver = new GemplusBlockProtocolOverSerial(serialMgr));
        }

        public static bool IsGemplusBlockProtocolDriverCreated()
        {
            return _myDriver != null;
        }

        private GemplusBlockProtocolOverSerial(SerialMgr serialMgr)
        {
            _remoteAddressToRead = new List<AccessControlGemproxNodeSerial>();
            _sequence = new byte[] { 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40, 0x40 };
            _compasGlobals = serialMgr.CompasGlobals;
            _serialDriver = LowLevelSerialDriver.CreateOrGetSerialMaster(serialMgr);
        }

        public void RegisterMyAccessControl(AccessControlGemproxNodeSerial reader)
        {
            // GetFirstAddressForAll holds this same lock for a whole polling pass, serial I/O
            // included, so registering waits until a pass ends.
            lock (_remoteAddressToRead)
            {
                // The Contains check keeps each reader in the list at most once.
                if (!_remoteAddressToRead.Contains(reader))
                {
                    _remoteAddressToRead.Add(reader);
                }
            }
        }

        public void UnRegisterMyAccessControl(AccessControlGemproxNodeSerial reader)
        {
            lock (_remoteAddressToRead)
            {
                if (_remoteAddressToRead.Contains(reader))
                {
                    _remoteAddressToRead.Remove(reader);
                }
                // For the way the now drivers are born and die (Singleton)
                // we need this ugly hack, full of hacks.
                if (_remoteAddressToRead.Count == 0)
                {
                    // Clearing the static reference only affects later
                    // GetGemplusBlockProtocolDriver calls, which will build a new instance;
                    // nothing else about this instance is torn down here.
                    _myDriver = null;
                }
            }
        }

        public void GetFirstAddressForAll()
        {
            // Without a serial port the pass does nothing, and no reader's error count changes.
            if (!_serialDriver.SerialPortExists)
            {
                return;
            }
            uint cardId;

            lock (_remoteAddressToRead)
            {

                foreach (AccessControlGemproxNodeSerial reader in _remoteAddressToRead)
                {
                    // Each reader has its own try, so a failure logs, counts an error for that
                    // reader and moves on to the next one; a throw from the card read also skips
                    // that reader's pending beep and LED requests until the next pass.
                    try
                    {
                        cardId = GetFirstCard(reader.InfoRs485.Rs485Address);
                        // GetFirstCard returns 0 when the reply carries no card, so 0 means there
                        // is nothing to report.
                        if (cardId != 0)
                        {
                            reader.RequestAccess(cardId);
                        }
                        // BeepTime, RedTime and GreenTime act as pending requests: a nonzero value
                        // is sent, and it is cleared only when the send reports success, otherwise
                        // it is sent again on the next pass.
                        if (reader.BeepTime != 0)
                        {
                            if (SendBeep(reader.InfoRs485.Rs485Address, reader.BeepTime))
                            {
                                reader.BeepTime = 0;
                            }
                        }

                        if (reader.RedTime != 0)
                        {
                            // SequenceLed reports success whenever the exchange does not throw, so
                            // a red or green request is sent once and then cleared.
                            if (SequenceLed(reader.InfoRs485.Rs485Address, 1, 0, 2, reader.RedTime))
                            {
                                reader.RedTime = 0;
                            }
                        }

                        if (reader.GreenTime != 0)
                        {
                            if (SequenceLed(reader.InfoRs485.Rs485Address, 1, 0, 1, reader.GreenTime))
                            {
                                reader.GreenTime = 0;
                            }
                        }
                        reader.RemoveErrorToReader();
                    }
                    catch (Exception e)
                    {
                        _compasGlobals.SerialMgr.Logger.Exception(e);
                        reader.AddErrorToReader();
                    }
                }
            }
        }

        private Boolean SendBeep(byte nodeAddress, byte numberOf50Ms)
        {
            byte[] receivedData = GbpSendInformationMessage(nodeAddress, new byte[] { 0X33, numberOf50Ms });
            // A reply of exactly 5 bytes means a length byte of 1: three header bytes, one data
            // byte and the checksum.
            return (receivedData.Length == 5);
        }

        private UInt32 GetFirstCard(byte nodeAddress)
        {
            byte[] receivedData = GbpSendInformationMessage(nodeAddress, new byte[] { 0xE2, 0x01 }); // GemProX command to select a card
            // Bytes 3 to 6 are the first four data bytes of the reply. Only when they match this
            // fixed prefix are the four bytes from index 9 read as the card id, in the machine
            // byte order that BitConverter uses.
            if (receivedData[3] == 0 && receivedData[4] == 0x3B && receivedData[5] == 0x87 && receivedData[6] == 0x01)
            {
                return BitConverter.ToUInt32(receivedData, 9);
            }
            return 0;
        }

        private Boolean SequenceLed(byte nodeAddress, byte seq1, byte durationSeq1, byte seq2, byte durationSeq2)
        {
            // The bytes go out in the order seq1, seq2, durationSeq1, durationSeq2, which is not
            // the order the parameters are declared in.
            GbpSendInformationMessage(nodeAddress, new byte[] { 0XE1, 0x20, seq1, seq2, durationSeq1, durationSeq2, 0x11 });
            return true;
        }

        private byte[] GbpSendInformationMessage(byte nodeAddress, byte[] data)
        {
            int dataLength = data.Length;
            int dataLengthLow;
            // Lengths of 256 and more are split: the low part goes in the length byte and bit 0 of
            // the block byte is set. For example, 300 data bytes give a length byte of 44 and a
            // block byte of 0x41 or 0x01.
            dataLengthLow = dataLength < 256 ? dataLength : dataLength - 256;
            // The frame is the node byte, the block byte, the length byte, the data and then one
            // checksum byte; a 2-byte beep command makes a 6-byte frame.
            int length = dataLength + 4;
            byte[] toSend = new byte[length];
            toSend[0] = GetNad(nodeAddress);
            toSend[1] = dataLength != dataLengthLow ? (byte)(_sequence[(nodeAddress - 1)] | 1) : _sequence[(nodeAddress - 1)]; // 0 bit is the most lsb bit
            toSend[2] = (byte)dataLengthLow;
            Array.Copy(data, 0, toSend, 3, dataLength);
            AddCrcToByteArray(ref toSend);
            try
            {
                if (_serialDriver.GetExclusiveAccess(200))
                {
                    _serialDriver.Write(toSend);
                    // The block bit flips right after the write, whether or not a valid reply
                    // follows.
                    _sequence[(nodeAddress - 1)] ^= 0x40; // toggle the block number
                    Thread.Sleep(100);
                    List<byte> received = new List<byte> { };
                    // The first 4 bytes hold the node, block and length bytes and then the first
                    // data byte, or the checksum when the length is 0; the rest of the frame
                    // follows, so the total is 4 plus the length byte. The reply's first byte is
                    // compared with the plain node address, not with the shifted node byte that
                    // was sent.
                    received.AddRange(_serialDriver.ReadBytesIfAtLeast(4));
                    // We read the 4 first bytes to have a valid lenght
                    if (received[0] == nodeAddress)
                    {
                        if (received[2] != 0)
                        {
                            received.AddRange(_serialDriver.ReadBytesIfAtLeast(received[2]));
                        }
                        byte[] receivedData = received.ToArray();
                        if (CheckCrc(receivedData))
                        {
                            return (receivedData);
                        }
                        throw new Exception("CRC Error");
                    }
                }
                // A refused exclusive access and a reply from another address both end here, with
                // the same exception message.
                throw new Exception("Serial port Busy");
            }
            finally
            {
                // The release runs on every path, including after a checksum or busy exception.
                _serialDriver.ReleaseExlusiveAccess();
            }
        }

        private byte GetNad(byte nodeAddress)
        {
            // The address goes into the high four bits: address 3 gives 0x30.
            return (byte)(nodeAddress << 4);
        }

        /// <summary>
        /// The checksum is the XOR of every byte except the last, written in place into the last
        /// byte, which must already exist. Example: 0x30, 0x40, 0x02, 0x33, 0x05 give
        /// 0x30^0x40=0x70, ^0x02=0x72, ^0x33=0x41, ^0x05=0x44.
        /// </summary>
        private static void AddCrcToByteArray(ref byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            byte crc = 0x00;
            int n = data.Length;
            for (int i = 0; i < n - 1; i++)
            {
                crc ^= data[i];
            }
            data[n - 1] = crc;
        }

        /// <summary>
        /// Recomputes the checksum into the same array, overwriting its last byte, after saving the
        /// received value for the comparison.
        /// </summary>
        private static Boolean CheckCrc(byte[] data)
        {
            // Make a copy of the CRC
            byte flag = data[data.Length - 1];
            // Call the calc function
            AddCrcToByteArray(ref data);
            // Compare the original CRC with calculated CRC and return true or false
            return flag == data[data.Length - 1];
        }
    }
}
