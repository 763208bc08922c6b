/*
 * Passes each CAN bus message, unchanged, to the dpcSystem device reached through the monitoring
 * globals given at construction. It does no decoding of its own.
 */
namespace ZalmeMex.Can
{
    public class CanExtendedMgr
    {
        private readonly global::ZalmeMex.Monitoring.CompasGlobals _compasMonitoringGlobals;

        public CanExtendedMgr(global::ZalmeMex.Monitoring.CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }

        public void DecodeCanOpenMsg(global::ZalmeMex.Features.CanBus.CanMsg msg)
        {
            // The Devices path is read on every call, so whatever dpcSystem it holds at that
            // moment gets the message.
            _compasMonitoringGlobals.Devices.dpcSystem.DecodeCanOpenMsg(msg);
        }
    }
}
