/*
 * Unpacks a 16-bit status word into fifteen named flags, one for each of bits 0 to 14, and packs
 * the flags back into the same bit numbering for emulation.
 */
namespace ZalmeMex.CanOpen.Nodes
{
    public class CarStatus
    {
        public bool AcError;
        public bool AcWarning;
        public bool DcError;
        public bool ShortError;
        public bool FanError;
        public bool TempError;
        public bool DeratingError;
        public bool AcDerating;
        public bool ThermalDerating;
        public bool BatteryTest;
        public bool CANOff;
        public bool RemoteOff;
        public bool ModeDcDc;
        public bool ModeDetected;
        public bool ModeRescue;

        /// <summary>
        /// Masks to the low 16 bits, then sets each flag from its bit; bit 15 and the higher bits
        /// are ignored, and every flag is overwritten on each call.
        /// </summary>
        public void UpdateAll(int var)
        {
            var &= 0xFFFF;
            AcError = ToBool(var & (1 << 0));
            AcWarning = ToBool(var & (1 << 1));
            DcError = ToBool(var & (1 << 2));
            ShortError = ToBool(var & (1 << 3));
            FanError = ToBool(var & (1 << 4));
            TempError = ToBool(var & (1 << 5));
            DeratingError = ToBool(var & (1 << 6));
            AcDerating = ToBool(var & (1 << 7));
            ThermalDerating = ToBool(var & (1 << 8));
            BatteryTest = ToBool(var & (1 << 9));
            CANOff = ToBool(var & (1 << 10));
            RemoteOff = ToBool(var & (1 << 11));
            ModeDcDc = ToBool(var & (1 << 12));
            ModeDetected = ToBool(var & (1 << 13));
            ModeRescue = ToBool(var & (1 << 14));
        }

        /// <summary>
        /// Any nonzero masked value counts as set, whichever bit it came from.
        /// </summary>
        public bool ToBool(int a) { return (a != 0); }

        /// <summary>
        /// Adds each set flag's power of two, which reverses UpdateAll for bits 0 to 14; e.g.
        /// UpdateAll(0x1005) sets AcError, DcError and ModeDcDc, and this then returns 4101.
        /// </summary>
        public uint GetValForEmulation()
        {
            uint ret = 0;
            if(AcError) ret += 1;
            if(AcWarning) ret += 2;
            if(DcError) ret += 4;
            if(ShortError) ret += 8;
            if(FanError) ret += 16;
            if(TempError) ret += 32;
            if(DeratingError) ret += 64;
            if(AcDerating) ret += 128;
            if(ThermalDerating) ret += 256;
            if(BatteryTest) ret += 512;
            if(CANOff) ret += 1024;
            if(RemoteOff) ret += 2048;
            if(ModeDcDc) ret += 4096;
            if(ModeDetected) ret += 8192;
            if(ModeRescue) ret += 16384;
            return ret;
        }
    }
}
