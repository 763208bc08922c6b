/*
 * Frames Modbus messages for TCP and reads frames back. On the way out, Write stamps a fresh
 * transaction id on the message and BuildFrame lays out MBAP header, slave address and PDU. On the
 * way in, ReadRequestResponse uses the header's length field to read one whole frame.
 * CreateMessageAndInitializeTransactionId then decodes what follows the header and restores the
 * id, which ValidateResponse matches against the request's id.
 */
using System;
using System.IO;
using ZalmeMex.Modbus.Message;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.IO
{
    /// <summary>
    /// Modbus TCP framing: the MBAP header (transaction id, protocol 0, length, unit id) followed by
    /// the protocol data unit.
    /// </summary>
    internal class ModbusIpTransport : ModbusTransport
    {
        /// <summary>
        /// Static, so one lock serves every instance, while each instance keeps its own counter.
        /// </summary>
        private static readonly object TransactionIdLock = new object();
        private ushort _transactionId;

        internal ModbusIpTransport(IStreamResource streamResource) : base(streamResource)
        {
        }

        /// <summary>
        /// Reads one whole frame, MBAP header included; null when the peer closed the connection.
        /// </summary>
        internal static byte[] ReadRequestResponse(IStreamResource streamResource)
        {
            var mbapHeader = new byte[Modbus.MbapHeaderSize];
            // False only when the peer closed before any byte of a new frame, the normal end of a
            // connection.
            if (!ReadExactly(streamResource, mbapHeader, 0, mbapHeader.Length))
            {
                return null;
            }
            // Bytes 4 and 5 count what follows the header: the unit id plus the PDU. A value under
            // 2 can't hold both an address and a function code.
            ushort frameLength = ModbusUtility.NetworkToHostUInt16(mbapHeader, 4);
            if (frameLength < 2)
            {
                throw new IOException("Invalid MBAP length " + frameLength + ".");
            }
            // With a length of 6, the buffer is the header plus 6 bytes, and the header is copied
            // in front so callers get the frame whole.
            var frame = new byte[Modbus.MbapHeaderSize + frameLength];
            Buffer.BlockCopy(mbapHeader, 0, frame, 0, mbapHeader.Length);
            if (!ReadExactly(streamResource, frame, Modbus.MbapHeaderSize, frameLength))
            {
                throw new IOException("Connection closed in the middle of a frame.");
            }
            return frame;
        }

        private static bool ReadExactly(IStreamResource streamResource, byte[] buffer, int offset, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = streamResource.Read(buffer, offset + read, count - read);
                if (n == 0)
                {
                    // A zero read is the end of the stream. Only a read into the start of the
                    // buffer with nothing read yet returns false; the body read passes offset
                    // MbapHeaderSize, so a close there always throws.
                    if (read == 0 && offset == 0)
                    {
                        return false;
                    }
                    throw new IOException("Connection closed in the middle of a frame.");
                }
                read += n;
            }
            return true;
        }

        internal static byte[] GetMbapHeader(IModbusMessage message)
        {
            var header = new byte[Modbus.MbapHeaderSize];
            // Transaction id goes in bytes 0 and 1 in network order; bytes 2 and 3, the protocol
            // id, stay zero from the array's creation.
            Buffer.BlockCopy(ModbusUtility.HostToNetworkBytes(message.TransactionId), 0, header, 0, 2);
            // The length counts the slave address byte plus the PDU: a 5-byte PDU gives 6.
            Buffer.BlockCopy(ModbusUtility.HostToNetworkBytes((ushort)(message.ProtocolDataUnit.Length + 1)), 0, header, 4, 2);
            return header;
        }

        /// <summary>
        /// The message after its header, slave address first, with the header's transaction id.
        /// </summary>
        internal static IModbusMessage CreateMessageAndInitializeTransactionId<T>(byte[] fullFrame) where T : IModbusMessage, new()
        {
            // Drops the header, leaving slave address then PDU, the layout CreateResponse expects.
            var frame = CollectionUtility.Slice(fullFrame, Modbus.MbapHeaderSize, fullFrame.Length - Modbus.MbapHeaderSize);
            IModbusMessage response = CreateResponse<T>(frame);
            response.TransactionId = ModbusUtility.NetworkToHostUInt16(fullFrame, 0);
            return response;
        }

        internal override byte[] BuildMessageFrame(IModbusMessage message)
        {
            return BuildFrame(message);
        }

        /// <summary>
        /// MBAP header, slave address, protocol data unit.
        /// </summary>
        internal static byte[] BuildFrame(IModbusMessage message)
        {
            byte[] header = GetMbapHeader(message);
            byte[] pdu = message.ProtocolDataUnit;
            var frame = new byte[header.Length + 1 + pdu.Length];
            Buffer.BlockCopy(header, 0, frame, 0, header.Length);
            frame[header.Length] = message.SlaveAddress;
            Buffer.BlockCopy(pdu, 0, frame, header.Length + 1, pdu.Length);
            return frame;
        }

        internal override void Write(IModbusMessage message)
        {
            // Each write takes a new id and stores it on the message object, which is what lets
            // ValidateResponse compare the response's id with this request's.
            message.TransactionId = GetNewTransactionId();
            byte[] frame = BuildMessageFrame(message);
            StreamResource.Write(frame, 0, frame.Length);
        }

        internal override byte[] ReadRequest()
        {
            return ReadRequestResponse(StreamResource);
        }

        internal override IModbusMessage ReadResponse<T>()
        {
            // A close before any byte of the response is an error here, while ReadRequest passes
            // the null on to its caller.
            byte[] fullFrame = ReadRequestResponse(StreamResource);
            if (fullFrame == null)
            {
                throw new IOException("Connection closed by the slave.");
            }
            return CreateMessageAndInitializeTransactionId<T>(fullFrame);
        }

        internal override void ValidateResponse(IModbusMessage request, IModbusMessage response)
        {
            if (request.TransactionId != response.TransactionId)
            {
                throw new IOException("Response was not of expected transaction ID. Expected " + request.TransactionId + ", received " + response.TransactionId + ".");
            }
            base.ValidateResponse(request, response);
        }

        private ushort GetNewTransactionId()
        {
            lock (TransactionIdLock)
            {
                // Counts 1, 2, up to 65535, then starts again at 1, never 0; the first id an
                // instance sends is 1.
                _transactionId = _transactionId == ushort.MaxValue ? (ushort)1 : (ushort)(_transactionId + 1);
                return _transactionId;
            }
        }
    }
}
