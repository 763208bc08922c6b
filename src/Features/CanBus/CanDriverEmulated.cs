/*
 * Implements the physical CAN driver interface with no hardware behind it. Init always succeeds,
 * and both send methods return 1 without sending anything. ReadCanMsgs returns null rather than a
 * list, and the board and version queries leave their ref arguments unchanged.
 */
using ZalmeMex.Features.CanOpen;
using System.Collections.Generic;
namespace ZalmeMex.Features.CanBus
{
	public class CanDriverEmulated : ICanDriverPhy
	{
        #region property
        public uint CanKbps
        {
            get { return this._canKbps; }
            set { this._canKbps = value; }
        }
        public byte CANDriverId { get { return _mDriverId; } }
        #endregion property

		#region constructor
		/// <summary>
		/// The bit rate starts at 125 kbps and can be set later. Only the driver id comes from the
		/// caller, and it cannot change afterwards.
		/// </summary>
		public CanDriverEmulated(byte newDriverId)
		{
			_canKbps=125;
			_mDriverId = newDriverId;
		}
		#endregion constructor

		#region public method
        public bool Init() {            
            return true;
        }
		public void Stop() {		}

        public int SendCanMsg(CanMsg msg, byte bufId)
        {                  
            return 1;
        }

		public int SendCanMsgs(CanMsg[] canMsgs, byte bufId)
		{
			return 1;
		}
        
        public List<CanMsg> ReadCanMsgs()
        {
            return null;
        }
        public void OsGetBspVersionInfoWithKernel(ref int versionId, ref  int versionMaj, ref int versionMin)
        {
        }
        public void OsGetBoardInfo(ref int procId, ref int hasNoInterrupt)
        {
        }

		#endregion public method
		#region private attribute
        private uint _canKbps;
        private readonly byte _mDriverId; 
        #endregion private attribute
    }
}
