using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZalmeMex.Monitoring;

namespace ZalmeMex.WebSrv
{
    /// <summary>
    /// Carries one accepted connection to the subscribers, who take over the socket and its stream.
    /// </summary>
    public class ListenerEventArgs : EventArgs
    {
        private Socket m_WorkingSocket;
        private NetworkStream m_SocketStream;

        /// <summary>
        /// Gets or sets the working socket.
        /// </summary>
        /// <value>The working socket.</value>
        public Socket WorkingSocket
        {
            get { return m_WorkingSocket; }
            set { m_WorkingSocket = value; }
        }

        /// <summary>
        /// Gets or sets the socket stream.
        /// </summary>
        /// <value>The socket stream.</value>
        public NetworkStream SocketStream
        {
            get { return m_SocketStream; }
            set { m_SocketStream = value; }
        }
    }

    /// <summary>
    /// Listens for incoming TCP connections and raises an event for each accepted one.
    /// </summary>
    public class RequestListener
    {
        private readonly CompasDebug _debug;

        /// <summary>
        /// Backing field for OnReceiveRequest. Add and remove lock on this, but the field is read
        /// without a lock when raising.
        /// </summary>
        private ReceiveRequestDelegate OnReceiveRequestD;

        /// <summary>
        /// Signals that a pending connection was accepted.
        /// </summary>
        public ManualResetEvent AllDone;

        /// <summary>
        /// Cleared by StopListening; it ends both the accept loop and the rebind retries.
        /// </summary>
        private bool _active;
        private Socket _listenerWeb;
        private int _port;

        /// <summary>
        /// Whether a request asking Connection: keep-alive is kept open (read by the Features HttpReq).
        /// </summary>
        public static bool ManageKeepAlive = true;

        /// <summary>
        /// constructor is main module that listen for http request.
        /// </summary>
        /// <param name="debug">The debug item into compasGlobals.</param>
        public RequestListener(CompasDebug debug)
        {
            // AllDone starts unsignaled. It is reset before each BeginAccept and set by the
            // callback, so only one accept is pending at a time.
            AllDone = new ManualResetEvent(false);
            _active = true;
            _port = 80;
            _debug = debug;
        }

        /// <summary>
        /// Occurs when [on receive request].
        /// </summary>
        public event ReceiveRequestDelegate OnReceiveRequest
        {
            add
            {
                lock (this)
                {
                    OnReceiveRequestD += value;
                }
            }
            remove
            {
                lock (this)
                {
                    OnReceiveRequestD -= value;
                }
            }
        }

        /// <summary>
        /// Starts the listening.
        /// This module start to listen the http protocol and create the acceptCallBack and AsynchCallback managing our 
        /// HTTP request.
        /// </summary>
        /// <param name="port">The port.</param>
        public void StartListening(int port)
        {
            // Blocks the calling thread until StopListening.
            _port = port;
        bindAgain:
            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, _port);

            _listenerWeb = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                _listenerWeb.Bind(localEndPoint);
                // Up to 20 connections may wait unaccepted.
                _listenerWeb.Listen(20);

                while (_active)
                {
                    IAsyncResult ar = null;
                    try
                    {
                        // Reset must precede BeginAccept so that a Set from a quick callback is
                        // not lost.
                        AllDone.Reset();

                        // Start an asynchronous socket to listen for connections.
                        ar = _listenerWeb.BeginAccept(
                            AcceptCallback,
                            _listenerWeb);

                        // Wait until a connection is made before continuing.
                        AllDone.WaitOne();
                    }
                    catch (Exception e)
                    {
                        _debug.AddToListExceptions(e);
                        GC.KeepAlive(ar);
                    }
                }
            }
            catch (Exception e)
            {
                // A bind or listen failure, for example a port in use, closes the socket and
                // retries every 500 ms on a new one while active.
                _debug.AddToListExceptions(e);

                _listenerWeb.Close();
                Thread.Sleep(500);
                if (_active)
                {
                    goto bindAgain;
                }
            }
        }

        /// <summary>
        /// Stops the listening.
        /// </summary>
        public void StopListening()
        {
            // _active goes false before the close, so the loop and the callback both see it when
            // the close wakes them.
            _active = false;

            AllDone.Reset();

            // Closing completes the pending accept. Its callback sets AllDone and then sees
            // _active false, or EndAccept throws and is swallowed.
            _listenerWeb.Close();

            _listenerWeb = null;
        }

        /// <summary>
        /// Accepts the callback.
        /// </summary>
        /// <param name="ar">The ar.</param>
        public void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue.
            AllDone.Set();

            if (!_active)
            {
                return;
            }
            try
            {
                Socket listener = (Socket)ar.AsyncState;

                // Begin the new Connection Asynchronously

                Socket socket = listener.EndAccept(ar);

                ListenerEventArgs myEvent = new ListenerEventArgs();
                myEvent.WorkingSocket = socket;
                myEvent.SocketStream = new NetworkStream(socket);

                if (OnReceiveRequestD != null)
                {
                    OnReceiveRequestD(this, myEvent);
                }
            }
            catch (Exception e)
            {
                // Accept and handler failures are dropped without logging.
                GC.KeepAlive(e);
            }
        }

        /// <summary>
        /// Accepts the callback2.
        /// </summary>
        /// <param name="ar">The ar.</param>
        public void AcceptCallback2(IAsyncResult ar)
        {
            Socket listener = (Socket)ar.AsyncState;

            try
            {
                if (listener != null)
                {

                    // Begin the new Connection Asynchronously
                    Socket socket = listener.EndAccept(ar);
                    // This callback re-arms itself right after EndAccept and does not use AllDone.
                    // An exception in EndAccept ends the chain.
                    listener.BeginAccept(AcceptCallback2, listener);

                    ListenerEventArgs myEvent = new ListenerEventArgs();
                    myEvent.WorkingSocket = socket;
                    myEvent.SocketStream = new NetworkStream(socket);

                    if (OnReceiveRequestD != null)
                    {
                        OnReceiveRequestD(this, myEvent);
                    }
                }
            }
            catch (Exception e)
            {
                GC.KeepAlive(e);
            }
        }

        /// <summary>
        /// Appends the log.
        /// </summary>
        /// <param name="line">The line.</param>
        public static void AppendLog(string line)
        {
        }
    }
}
