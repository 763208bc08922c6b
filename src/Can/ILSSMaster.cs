using System;

namespace ZalmeMex.Can
{
    /// <summary>
    /// LSS side of a logical CAN channel: discovery and inventory of the LSS devices of its buses.
    /// </summary>
    public interface ILSSMaster
    {
        Boolean TimeToProcessLSSMessages();

        Boolean IsDiscoveringDevices();

        void CheckForNewDiscoveredDevices();

        void StartDeviceDiscovery();

        string GetStringOfSavedLssDevices();

        Boolean LoadSavedLssDevicesFromString(string newListOfLSSDevices);

        void SaveLssActualConfig();

        void StartNewInventory();

        void RemoveMissingLssDevices();
    }
}
