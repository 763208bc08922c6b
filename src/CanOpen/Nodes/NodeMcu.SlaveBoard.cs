namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// Digital inputs 1 to 8 of a slave MCU board, as the DC system proxy shows them for each slave
    /// (ProxyDcSystemCar.6: text and time of each input). No file of the tree gives the object that
    /// carries them, so nothing fills them yet and the elements show no value.
    /// </summary>
    public partial class NodeMcu
    {
        public string Bid1Data, Bid2Data, Bid3Data, Bid4Data, Bid5Data, Bid6Data, Bid7Data, Bid8Data;
        public object Bid1Timestamp, Bid2Timestamp, Bid3Timestamp, Bid4Timestamp, Bid5Timestamp, Bid6Timestamp, Bid7Timestamp, Bid8Timestamp;
    }
}
