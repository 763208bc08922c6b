/*
 * Wraps an accepted socket with its creation time and last-activity time so the server can judge
 * its age and idle time. Constructing one registers it in the shared CompasSockets collection, and
 * Close takes it out again.
 */
using System.Net.Sockets;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.WebSrv
{
    public class CompasSocket
    {
        public int ReuseCounter;
        private readonly CompasSockets _compasSockets;
        public Socket Socket { get; private set; }
        public int TickCreation { get; private set; }
        public int TickLastCom { get; private set; }

        public CompasSocket(Socket socket, CompasSockets compasSockets)
        {
            Socket = socket;
            TickCreation = TimeMgr.CachedTickCount;
            ResetLastCom();
            _compasSockets = compasSockets;
            compasSockets.Add(this);
        }

        public int DurationMs => TimeMgr.CachedTickCount - TickCreation;
        public int LastComMs => TimeMgr.CachedTickCount - TickLastCom;

        public bool BusyProcessing { get; set; }

        public void ResetLastCom()
        {
            TickLastCom = TimeMgr.CachedTickCount;
        }

        public void Close()
        {
            // The socket leaves the collection before shutdown, and errors from Shutdown or Close
            // are swallowed, so it is delisted even when the connection is already broken.
            _compasSockets.Remove(this);
            try
            {
                if (Socket.Connected)
                {
                    Socket.Shutdown(SocketShutdown.Both);
                }
                Socket.Close();
            }
            catch
            {
            }
        }
    }
}
