// Stands in for PCANBasic, the .NET binding of PEAK-System's PCAN-Basic API (PCANBasic.dll), which
// the PCAN-USB CAN drivers (src/OsPlatform/Windows/PeakCan) call. No package registry serves it.
// Only the calls and values the drivers use; each call goes to PCANBasic.dll, so without PEAK's
// driver installed the drivers' initialisation fails (DllNotFoundException) and they stay unused.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Alpha.CompasPc.PeakCan
{
    /// <summary>
    /// Thin binding of the PCAN-Basic calls the drivers use: each public method casts its int
    /// channel to ushort, which silently wraps values above 65535, and forwards to the matching
    /// PCANBasic.dll entry point. Read passes no timestamp buffer. Initialize passes zero hardware
    /// type, port and interrupt. The enums hold only a few of the library's values.
    /// </summary>
    public enum TPCANHandle : ushort
    {
        PCAN_USBBUS1 = 0x51
    }

    public enum TpcanStatus : uint
    {
        PCAN_ERROR_OK = 0x00000,
        PCAN_ERROR_QRCVEMPTY = 0x00020
    }

    public enum TPCANBaudrate : ushort
    {
        PCAN_BAUD_500K = 0x001C,
        PCAN_BAUD_250K = 0x011C,
        PCAN_BAUD_125K = 0x031C
    }

    public enum TPCANParameter : byte
    {
        PCAN_CHANNEL_IDENTIFYING = 0x15
    }

    public enum TPCANMessageType : byte
    {
        PCAN_MESSAGE_STANDARD = 0x00,
        PCAN_MESSAGE_RTR = 0x01,
        PCAN_MESSAGE_EXTENDED = 0x02
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TPCANMsg
    {
        public uint ID;
        [MarshalAs(UnmanagedType.U1)]
        public TPCANMessageType MSGTYPE;
        public byte LEN;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] DATA;
    }

    public static class PCANBasic
    {
        [DllImport("PCANBasic.dll", EntryPoint = "CAN_Initialize")]
        private static extern TpcanStatus CanInitialize(ushort channel, TPCANBaudrate btr0Btr1, byte hwType, uint ioPort, ushort interrupt);

        [DllImport("PCANBasic.dll", EntryPoint = "CAN_Uninitialize")]
        private static extern TpcanStatus CanUninitialize(ushort channel);

        [DllImport("PCANBasic.dll", EntryPoint = "CAN_Reset")]
        private static extern TpcanStatus CanReset(ushort channel);

        [DllImport("PCANBasic.dll", EntryPoint = "CAN_Read")]
        private static extern TpcanStatus CanRead(ushort channel, out TPCANMsg messageBuffer, IntPtr timestampBuffer);

        [DllImport("PCANBasic.dll", EntryPoint = "CAN_Write")]
        private static extern TpcanStatus CanWrite(ushort channel, ref TPCANMsg messageBuffer);

        [DllImport("PCANBasic.dll", EntryPoint = "CAN_SetValue")]
        private static extern TpcanStatus CanSetValue(ushort channel, TPCANParameter parameter, ref uint buffer, uint bufferLength);

        [DllImport("PCANBasic.dll", EntryPoint = "CAN_GetErrorText")]
        private static extern TpcanStatus CanGetErrorText(TpcanStatus error, ushort language, StringBuilder buffer);

        public static TpcanStatus Initialize(int channel, TPCANBaudrate baudrate)
        {
            return CanInitialize((ushort)channel, baudrate, 0, 0, 0);
        }

        public static TpcanStatus Uninitialize(int channel)
        {
            return CanUninitialize((ushort)channel);
        }

        public static TpcanStatus Reset(int channel)
        {
            return CanReset((ushort)channel);
        }

        public static TpcanStatus Read(int channel, out TPCANMsg messageBuffer)
        {
            return CanRead((ushort)channel, out messageBuffer, IntPtr.Zero);
        }

        public static TpcanStatus Write(int channel, ref TPCANMsg messageBuffer)
        {
            return CanWrite((ushort)channel, ref messageBuffer);
        }

        public static TpcanStatus SetValue(int channel, TPCANParameter parameter, ref uint buffer, uint bufferLength)
        {
            return CanSetValue((ushort)channel, parameter, ref buffer, bufferLength);
        }

        public static TpcanStatus GetErrorText(TpcanStatus error, ushort language, StringBuilder buffer)
        {
            return CanGetErrorText(error, language, buffer);
        }
    }
}
