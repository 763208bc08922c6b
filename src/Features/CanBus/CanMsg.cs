/*
 * Holds one CAN frame as an id, a type byte, a length and a data array, with instances recycled
 * through a static object pool. Each CreateFactory takes an object from the pool, or makes a new
 * one, and sets every field; FreeRessource returns the object to the pool. ToString formats a
 * frame for logs, and IsEqualTo compares two frames.
 */
using ZalmeMex.Collections;

namespace ZalmeMex.Features.CanBus
{
    public class CanMsg
    {
        public const byte MsgtypeStandard = 0;
        public const byte MsgtypeRtr = 1;
        public const byte MsgtypeExtended = 2;
        public uint Id;
        public byte MsgType;
        public byte Length;
        public byte[] Data;

        #region constructor

        public CanMsg()
		{
            this.Data = new byte[8];
            this.Length = 0;
            this.Id = 0;
            MsgType = MsgtypeStandard;
		}

		public CanMsg(uint id, byte length, byte[] data, byte msgType)
		{
			this.Id = id;
			// The array is stored by reference, so changes the caller makes to it later show
			// through the message.
			this.Data = data;
			this.Length = length;
            MsgType = msgType;
        }
        #endregion constructor

        #region private method
        /// <summary>
        /// Clears the sent callback before pooling so a reused message cannot fire an earlier
        /// owner's callback. The other fields keep their values until a factory overwrites them.
        /// </summary>
        public void FreeRessource()
        {
            OnSentDelegate = null;
            StaticObjectPool.Push<CanMsg>(this);
        }

        #endregion private method

        #region factory
        public static CanMsg CreateFactory()
        {
            CanMsg msg = StaticObjectPool.PopOrNew<CanMsg>();
            msg.Data = new byte[8];
            msg.Length = 0;
            msg.Id = 0;
            msg.MsgType = MsgtypeStandard;
            return msg;
        }

        /// <summary>
        /// Keeps the caller's array by reference, so the message and the caller share one array.
        /// </summary>
        public static CanMsg CreateFactory(uint id, byte length,byte[] data,byte msgType)
        {
            CanMsg msg = StaticObjectPool.PopOrNew<CanMsg>();
            msg.Id = id;
            msg.Data = data;
            msg.Length = length;
            msg.MsgType = msgType;
            return msg;
        }

        public static CanMsg CreateFactory(uint id, byte length)
        {
            CanMsg msg = StaticObjectPool.PopOrNew<CanMsg>();
            msg.Id = id;
            // Allocates a new 8-byte array so that no data shared by a previously pooled message
            // carries over.
            msg.Data = new byte[8];
            msg.Length = length;
            msg.MsgType = MsgtypeStandard;
            return msg;
        }
        #endregion


        #region public method
        private string IdToString()
        {
            // Ids below 0x800 fit in 11 bits and print as three hex digits, so 0x123 gives 123h.
            // Larger ids print as eight, so 0x18FF1234 gives 18FF1234h.
            if (Id < 0x800)
            {
                return string.Format("{0:X3}h", Id);
            }
            return string.Format("{0:X8}h", Id);
        }

        public string DataToString()
        {
            if (Data.Length == 0)
            {
                return "null";
            }
            string strMsg = "";
            // Stops at whichever is smaller, Length or the array size. Each byte is followed by a
            // space, so bytes 01 and 02 give "01 02 ".
            for (int i = 0; (i < Length) && (i < Data.Length); i++)
            {
                strMsg += string.Format("{0:X2} ", Data[i]);
            }
            return strMsg;
        }

        public override string ToString()
        {
            return IdToString() + ": 0x" + DataToString();
        }
        #endregion public method

        #region SentDelegate

		public delegate void SentDelegate();
        public SentDelegate OnSentDelegate;
        #endregion SentDelegate

        #region public compare
        /// <summary>
        /// Compares id, length, array size and the first Length bytes. MsgType and bytes past
        /// Length are not compared.
        /// </summary>
        public bool IsEqualTo(CanMsg aCANMsg)
        {
            if (aCANMsg == null)
                return false;

            if (aCANMsg.Id != this.Id)
                return false;

            if (aCANMsg.Length != this.Length)
                return false;

            if (aCANMsg.Data.Length != this.Data.Length)
                return false;

            for (int i = 0; i < this.Length; ++i)
            {
                if (this.Data[i] != aCANMsg.Data[i])
                    return false;
            }
            return true;
        }
        #endregion

    }
}
