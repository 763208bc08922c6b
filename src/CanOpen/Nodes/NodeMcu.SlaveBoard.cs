namespace ZalmeMex.CanOpen.Nodes
{
    using ZalmeMex.Monitoring;

    /// <summary>
    /// Digital inputs 1 to 8 of a slave MCU board, as the DC system proxy shows them for each slave
    /// (ProxyDcSystemCar.McuSlaveTables: text and value of each input). They are read from the
    /// board's digital inputs word (CoDigitalInputs, 0x2005 sub 1), where Dig09 to Dig11 are bits
    /// 20 to 22: input N is bit N + 11 (bits 13 and 14 give CfgValue, bit 18 the back panel). No
    /// other object is known for them.
    /// </summary>
    public partial class NodeMcu
    {
        public string Bid1Data { get { return BidText(1); } }
        public string Bid2Data { get { return BidText(2); } }
        public string Bid3Data { get { return BidText(3); } }
        public string Bid4Data { get { return BidText(4); } }
        public string Bid5Data { get { return BidText(5); } }
        public string Bid6Data { get { return BidText(6); } }
        public string Bid7Data { get { return BidText(7); } }
        public string Bid8Data { get { return BidText(8); } }

        public object Bid1Timestamp { get { return BidValue(1); } }
        public object Bid2Timestamp { get { return BidValue(2); } }
        public object Bid3Timestamp { get { return BidValue(3); } }
        public object Bid4Timestamp { get { return BidValue(4); } }
        public object Bid5Timestamp { get { return BidValue(5); } }
        public object Bid6Timestamp { get { return BidValue(6); } }
        public object Bid7Timestamp { get { return BidValue(7); } }
        public object Bid8Timestamp { get { return BidValue(8); } }

        private uint BidValue(int input)
        {
            return (CoDigitalInputs.Value >> (input + 11)) & 1U;
        }

        private string BidText(int input)
        {
            return BidValue(input).ToString(CompasStaticVars.TheCultureInfo);
        }
    }
}
