namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// Depth given to Equipment.XmlWriterAddNodeInfo by the XML event poster: the posted document
    /// takes every level of the site, since the events to post are looked for in the whole tree
    /// (HasNewEventToPostToPrimaryRecursive).
    /// </summary>
    public static class EventListIndex
    {
        public const int AddFirstAndLastItems = int.MaxValue;
    }
}
