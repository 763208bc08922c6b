/*
 * Holds one pending bootload job as a pair: the CAN identifier of the target node and the path of
 * the firmware file, both set by the constructor and settable afterwards.
 */
using System;

namespace ZalmeMex.Features.CanBus.Bootloader
{
    public class BootloadTask
    {
        private Byte _bootloadCanId;

        public Byte BootloadCanId
        {
            get { return _bootloadCanId; }
            set { _bootloadCanId = value; }
        }
        
        private String _bootloadFile;

        public String BootloadFile
        {
            get { return _bootloadFile; }
            set { _bootloadFile = value; }
        }

        public BootloadTask(Byte aCanId, String aFile)
        {
            BootloadCanId = aCanId;
            BootloadFile = aFile;
        }

    }
}
