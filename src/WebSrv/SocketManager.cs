/*
 * Wraps a client socket in a blocking NetworkStream and counts the requests still being processed
 * on it. The socket is shut down and closed only when the count falls to zero and no received
 * bytes are waiting.
 */
using System.Net.Sockets ;
namespace ZalmeMex.WebSrv
{

    public class SocketManager
    {

        readonly private Socket _aSocket;
        readonly private NetworkStream _aStream; 

        private int _inProcessing;

        public SocketManager(Socket aSocket)
        {
            _aSocket = aSocket ;
            _inProcessing = 0 ;
            _aStream = new NetworkStream (aSocket) ;
            // Puts the socket in blocking mode, so calls wait until they complete.
            _aSocket.Blocking = true;
        }

        public Socket WorkingSocket
        {
            get { return _aSocket; }
        }

        public NetworkStream WorkingStream
        {
            get { return _aStream; }
        }

        public void AddInProcessing ()
        {
            _inProcessing++ ;
        }

        /// <summary>
        /// Each call must match an earlier AddInProcessing call. Errors raised while closing are
        /// ignored.
        /// </summary>
        public void RemoveInProcessing()
        {
            _inProcessing -- ;
            try
            {
                if ((_aSocket.Available == 0)&&(_inProcessing == 0))
                {
                    _aSocket.Shutdown(SocketShutdown.Both);
                    _aSocket.Close();
                }
            }
            catch(System.Exception)
            {
            }
        }

    }




}
