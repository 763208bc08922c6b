using System;
using System.Runtime.CompilerServices;
using ZalmeMex.Features.CanBus;

namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
    {
        /// <summary>
        /// The next step of the battery charge current regulation, in percent of the rectifier
        /// output (RegulateBatteryCurrent adds it to AccumulatedOffsetCcc): -1 while the battery
        /// charges with more than the configured limit (ChLim1, the sum of the strings), +1 while it
        /// charges with less and the output is still lowered, else 0. The charge current is
        /// positive (a discharge is negative).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetNewCurentLimitationOffset()
        {
            if (TheBattery.Current > SysModel.MyConfigBattery.ChLim1)
            {
                return -1;
            }

            if (TheBattery.Current < SysModel.MyConfigBattery.ChLim1 && AccumulatedOffsetCcc < 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Sends one charge-current-control step to every rectifier at once: the command 2 that
        /// ProxyRectifierCordex.AdjustcccVoltage sends to one module, on the broadcast PDO the other
        /// regulation commands use. A negative step goes out as its two's complement byte.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AdjustcccVoltageBroadcast(int offsetAdjustement)
        {
            if (offsetAdjustement != 0)
            {
                var d = new byte[] { 2, (byte)offsetAdjustement, 0, 0, 0, 0, 0, 0 };
                CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(d, GetCanBusId);
            }
        }

        /// <summary>
        /// Brings the charge-current-control offset of every rectifier back to 0 by broadcasting
        /// the opposite of AccumulatedOffsetCcc, in steps of at most 100 as
        /// ProxyRectifierCordex.FixCccOffset does. Must run before AccumulatedOffsetCcc is reset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearCccVoltageOffsetBroadcast()
        {
            int remaining = -AccumulatedOffsetCcc;
            while (remaining != 0)
            {
                int step = Math.Abs(remaining) > 100 ? Math.Sign(remaining) * 100 : remaining;
                AdjustcccVoltageBroadcast(step);
                remaining -= step;
            }
        }
    }
}
