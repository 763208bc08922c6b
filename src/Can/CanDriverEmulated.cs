/*
 * Stands in for a physical CAN driver: Init always returns true, the send and read calls always
 * return 1, and every other call leaves its outputs as the caller passed them, except that
 * IGetStat sets canOk to 1.
 */
using System;
using Microsoft.Win32;


namespace ZalmeMex.Can
{
    /// <summary>
    /// Allow Can communication and Register Services
    /// </summary>
    public class CanDriverEmulated : ICanDriverPhy
    {
        #region Fields

        /// <summary>
        /// Only stored and returned through CANDriverID; no call here uses it.
        /// </summary>
        private uint m_DriverID;

        #endregion

        #region Properties

        public uint CANDriverID
        {
            get { return m_DriverID; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Create access to Can Module.
        /// </summary>
        /// <param name="newDriverID">Id of driver......</param>
        public CanDriverEmulated(uint newDriverID)
        {
            m_DriverID = newDriverID;
        }

        #region public int

        public bool Init()
        {
            return true;
        }

        public int ISendCANMsg(int id, byte length, Byte[] data, byte msgType, byte bufID)
        {
            return 1;
        }

        public int ISendCANMsgs(int count, Int32[] id, Byte[] length, Byte[] data, Byte[] msgType, byte bufID)
        {
            return 1;
        }

        /// <summary>
        /// Returns 1 without writing id, length, msgType or data, so the caller's values come back
        /// unchanged.
        /// </summary>
        public int IReadCANMsg(ref Int32 id, ref Byte length, Byte[] data, ref Byte msgType)
        {
            return 1;
        }

        public void IGetEFLG_Counter(ref Int32 rx0OVR, ref Int32 rx1OVR, ref Int32 txb0, ref Int32 txep, ref Int32 rxep, ref Int32 txwar, ref Int32 rxwar, ref Int32 ewarn)
        {
        }

        public void ISetMajorMinorStatus(byte minorMajorStatus)
        {
        }

        /// <summary>
        /// Only canOk is written; the counters and cpuUsage keep the caller's values.
        /// </summary>
        public void IGetStat(ref byte canOk, ref Int32 sentCounter, ref Int32 receivedCounter, ref float cpuUsage)
        {
            canOk = 1;
        }

        /// <summary>
        /// The three version outputs stay as passed in.
        /// </summary>
        public void IOS_GetBSPVersionInfoWithKernel(ref Int32 versionId, ref Int32 versionMaj,ref Int32 versionMin)
        {
        }

        #endregion

        #endregion
    }
}
