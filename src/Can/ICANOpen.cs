using System;

namespace ZalmeMex.Can
{
    /// <summary>
    /// CANopen side of a logical CAN channel: moves the frames of its buses, keeps their nodes and
    /// their settings.
    /// </summary>
    public interface ICANOpen
    {
        void ReadWriteCANMsgs();

        Boolean IsMessageReceived();

        void ProcessCANMessage();

        Boolean HighPriorityMessageToSend();

        void AskNecessaryRefreshs();

        void ManageDevices();

        string GetBandwithStat();

        Boolean MissingNodeOnTheBus();

        string GetCsvNodeIdList();

        string GetRequiredNodeIdString();

        Boolean SetRequiredNodeIdsFromString(string requiredNodeIDs);

        string GetRectifierNodeIdRangeString();

        Boolean SetLssNodeIdRangeFromString(string requiredNodeIDRange);

        Boolean ResetNodeFromString(string channelIDStringToReset);

        void EmulateHeartbeats();

        void InitLSSNodeEmulation();
    }
}
