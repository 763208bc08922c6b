/*
 * Serves one connected master on its own background thread. Each frame read is parsed past its
 * MBAP header into a request, answered by the owning ModbusTcpSlave, and written back with the
 * request's transaction id. The loop ends on a null frame or a caught exception. The stream is
 * then disposed and ModbusMasterTcpConnectionClosed is raised.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ZalmeMex.Modbus.IO;
using ZalmeMex.Modbus.Message;

namespace ZalmeMex.Modbus.Device
{
    /// <summary>
    /// One master connected to a TCP slave: reads its requests and writes the answers until it
    /// leaves.
    /// </summary>
    internal class ModbusMasterTcpConnection : IDisposable
    {
        private readonly ModbusTcpSlave _slave;
        private readonly TcpClientAdapter _stream;
        private readonly Thread _thread;

        public ModbusMasterTcpConnection(TcpClient client, ModbusTcpSlave slave)
        {
            TcpClient = client;
            _slave = slave;
            EndPoint = client.Client.RemoteEndPoint.ToString();
            _stream = new TcpClientAdapter(client);
            // The thread is only created here; nothing is served until Start, and as a background
            // thread it does not keep the process alive.
            _thread = new Thread(Serve) { IsBackground = true, Name = "Modbus TCP master " + EndPoint };
        }

        public event EventHandler ModbusMasterTcpConnectionClosed;

        public string EndPoint { get; private set; }

        public TcpClient TcpClient { get; private set; }

        public void Start()
        {
            _thread.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    byte[] frame = ModbusIpTransport.ReadRequestResponse(_stream);
                    if (frame == null)
                    {
                        break;
                    }
                    IModbusMessage request = ModbusMessageFactory.CreateModbusRequest(Utility.CollectionUtility.Slice(frame, Modbus.MbapHeaderSize, frame.Length - Modbus.MbapHeaderSize));
                    // The transaction id is read from the first two bytes of the frame and copied
                    // onto the response below, so the master can match the answer to its request.
                    request.TransactionId = Utility.ModbusUtility.NetworkToHostUInt16(frame, 0);
                    IModbusMessage response = _slave.ServeRequest(request);
                    response.TransactionId = request.TransactionId;
                    byte[] responseFrame = ModbusIpTransport.BuildFrame(response);
                    _stream.Write(responseFrame, 0, responseFrame.Length);
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (FormatException)
            {
            }
            finally
            {
                _stream.Dispose();
                // Copying the handler first stops an unsubscribe between the null check and the
                // call from causing a null reference.
                EventHandler handler = ModbusMasterTcpConnectionClosed;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public void Dispose()
        {
            // Dispose closes only the stream; it does not join the thread or raise the closed
            // event itself.
            _stream.Dispose();
        }

    }
}
