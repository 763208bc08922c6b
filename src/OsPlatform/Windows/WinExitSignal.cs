/*
 * Turns console control signals into a managed Exit event. The constructor registers
 * ConsoleCtrlCheck with the console, and it raises Exit for any of the five listed signal types.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZalmeMex.OsPlatform.Windows 
{
    public class WinExitSignal : IExitSignal
    {
        [DllImport("Kernel32")]
        public static extern Boolean SetConsoleCtrlHandler(HandlerRoutine Handler, Boolean Add);

        public delegate bool HandlerRoutine(CtrlTypes CtrlType);

        public enum CtrlTypes
        {
            /// <summary>
            /// Values follow the native codes: 0, 1 and 2, then 5 for logoff and 6 for shutdown.
            /// </summary>
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT,
            CTRL_CLOSE_EVENT,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT
        }

        private event EventHandler anExit;
        /// <summary>
        /// The delegate is held in a field so it stays alive while native code keeps a pointer to
        /// it.
        /// </summary>
        private HandlerRoutine m_hr = null;

        /// <summary>
        /// Event fired when a user exit signal is received (Ctrl-C, etc)
        /// </summary>
        public event EventHandler Exit
        {
            // Synchronized add and remove lock on the instance, so several threads can subscribe
            // or unsubscribe at once.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { anExit += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { anExit -= value; }
        }

        public WinExitSignal()
        {
            m_hr = new HandlerRoutine(ConsoleCtrlCheck);
            SetConsoleCtrlHandler(m_hr, true);
        }

        private bool ConsoleCtrlCheck(CtrlTypes ctrlType)
        {
            switch (ctrlType)
            {
                case CtrlTypes.CTRL_C_EVENT:
                case CtrlTypes.CTRL_BREAK_EVENT:
                case CtrlTypes.CTRL_CLOSE_EVENT:
                case CtrlTypes.CTRL_LOGOFF_EVENT:
                case CtrlTypes.CTRL_SHUTDOWN_EVENT:
                    if (anExit != null)
                        anExit(this, EventArgs.Empty);
                    break;
            }
            // Returning true reports the signal as handled, so later handlers in the chain are not
            // called for it.
            return true;
        }
    }
}
