using ZalmeMex.Devices.Rs485.ABB;
using ZalmeMex.Devices.Rs485.Schneider;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.SerialBus
{
    /// <summary>
    /// The default creation delegate of the RS485 devices (SerialMgrShared registers it first):
    /// the device of an RS485 type string (as the bus's configuration names it, e.g. "PM9C(3)"),
    /// or null for a type it does not handle, so that the next registered delegate is tried.
    /// </summary>
    public static class SerialDevCoreTypes
    {
        public static SerialDevice CreateIfMatchDefault(DeviceInfoRs485 info, CompasGlobals compasGlobals)
        {
            switch (info.Type)
            {
                case "PM9C":
                    return new SerialModbusDeviceEnergyMeterPm9C(info, compasGlobals);
                case "B21":
                    return new SerialModbusDeviceEnergyMeterB21(info, compasGlobals);
                case "IEM3150":
                    return new SerialModbusDeviceEnergyMeterIem3150(info, compasGlobals, false);
            }
            return null;
        }
    }
}
