/*
 * Represents one object-dictionary entry of a CANopen node, addressed by a packed index and
 * subindex and holding the last raw value as a uint. Linking registers the entry in the node's
 * index map and, once the node is fully created, in its key map. AskRefresh sends an SDO upload
 * request and schedules the next one. The answer comes back through NewRefresh, which stores the
 * value, marks it valid, clears the node's WaitingResponse and runs the optional callback. Write
 * and WriteDirectly send SDO downloads and store the value once the request is accepted.
 */
namespace ZalmeMex.CanOpen
{
    using System;
    using ZalmeMex.CanOpen.Nodes;
    using ZalmeMex.Elements;
    using static ZalmeMex.Elements.SomeEnum;
    using ZalmeMex.Entry;
    using ZalmeMex.Monitoring;

    public abstract class OdEnt : IEntry, IKey, IRefresh
    {
        /// <summary>
        /// The raw value as last received or as last accepted for writing; subclasses derive their
        /// typed values from it.
        /// </summary>
        public uint CoEntValue;
        public uint CoEntValueToWrite;
        public byte Length;
        public readonly int IndexSubIndex;
        public int RefreshTimeMs;
        /// <summary>
        /// These times are Environment.TickCount values; differences taken by subtraction stay
        /// correct across the counter's wraparound for intervals under about 24.8 days.
        /// </summary>
        public int NextTick;
        public int LastRequestTime;
        public int LastUpdateTime;
        /// <summary>
        /// Starts true; each accepted write clears it.
        /// </summary>
        public bool WriteSuccess = true;
        /// <summary>
        /// Set when the node refused a value because of its type or length (abort 0x06070010), so
        /// that entry is not written again.
        /// </summary>
        public bool WriteError;
        public bool UpdateReceived;
        public bool Valid;
        public uint SdoAbortErrorCode;
        protected CanOpenNode TheCanOpenNode;
        public SomeDelegates.OnRefreshedUIntDelegate OnRefreshedUintDelegate;
        public abstract string GetString { get; }
        public abstract object GetObject { get; }

        /// <summary>
        /// Counts from construction until the first AskRefresh, because LastRequestTime starts at
        /// the creation tick; it becomes true after 5 s without a valid value.
        /// </summary>
        public bool DidNotReceivedInitialAnswer { get { return !Valid && TimeMsSinceLastRequest > 5000; } }

        private readonly string _key = "";

        protected OdEnt(CanOpenNode aCONode, string key, ushort anIndex, byte aSubIndex, byte alength,
            int aRefreshTimeMilliseconds)
        {
            NextTick = Environment.TickCount;
            LastRequestTime = Environment.TickCount;
            LastUpdateTime = Environment.TickCount;
            _key = key;
            Length = alength;
            // Puts the index in the upper bits: index 0x2002 with subindex 0x13 gives 0x200213,
            // which Index and SubIndex split back apart.
            IndexSubIndex = (anIndex * 256) + aSubIndex;
            RefreshTimeMs = aRefreshTimeMilliseconds;
            LinkWithCoNode(aCONode);
        }

        public bool IsLinked
        {
            get { return TheCanOpenNode != null; }
        }

        public void LinkWithCoNode(CanOpenNode node)
        {
            TheCanOpenNode = node;
            if (TheCanOpenNode == null) return;
            // A second entry at the same index and subindex replaces the first one in this map.
            if (TheCanOpenNode.EntriesGlobalDico.ContainsKey(IndexSubIndex))
            {
                TheCanOpenNode.EntriesGlobalDico[IndexSubIndex] = this;
            }
            else
            {
                TheCanOpenNode.EntriesGlobalDico.Add(IndexSubIndex, this);
            }
            // Entries created before the node is fully created go only into the index map, not the
            // key map.
            // Under the map's lock: /entries.txt copies it under that lock from the web server's threads.
            if (TheCanOpenNode.NodeFullyCreated)
            lock (TheCanOpenNode.DicoEntries)
            {
                if (TheCanOpenNode.DicoEntries.ContainsKey(Key))
                {
                    TheCanOpenNode.DicoEntries[Key] = this;
                }
                else
                {
                    TheCanOpenNode.DicoEntries.Add(Key, this);
                }
            }
        }

        public void UnLinkWithCoNode()
        {
            if (TheCanOpenNode == null) return;
            // Only this entry's own mappings go: an entry that replaced it keeps its place.
            if (TheCanOpenNode.EntriesGlobalDico.ContainsKey(IndexSubIndex) && TheCanOpenNode.EntriesGlobalDico[IndexSubIndex] == this)
            {
                TheCanOpenNode.EntriesGlobalDico.Remove(IndexSubIndex);
            }
            lock (TheCanOpenNode.DicoEntries)
            if (TheCanOpenNode.DicoEntries.ContainsKey(Key) && TheCanOpenNode.DicoEntries[Key] == this)
            {
                TheCanOpenNode.DicoEntries.Remove(Key);
            }
            // Once this is cleared, Write, WriteDirectly and AskRefresh do nothing and IsLinked is
            // false.
            TheCanOpenNode = null;
        }

        public void ResetWaitTick()
        {
            // The next refresh becomes due RefreshTimeMs after now; with a refresh time of 0 it is
            // due at once.
            NextTick = Environment.TickCount + RefreshTimeMs;
        }

        public void AskRefreshSoonerAndInvalidate()
        {
            Valid = false;
            // Makes the entry due now and keeps it invalid until the next NewRefresh.
            NextTick = Environment.TickCount;
        }

        public int TimeMsSinceLastRequest { get { return Environment.TickCount - LastRequestTime; } }

        /// <summary>
        /// Also called by the status PDO handler in NodeRectifierCAR; the callback runs last, after
        /// the value and state are set, so it sees the new value.
        /// </summary>
        public void NewRefresh(uint value)
        {
            CoEntValue = value;
            UpdateReceived = true;
            if (TheCanOpenNode != null)
            {
                TheCanOpenNode.WaitingResponse = false;
            }
            Valid = true;
            SdoAbortErrorCode = 0;
            LastUpdateTime = Environment.TickCount;
            if (OnRefreshedUintDelegate != null)
            {
                OnRefreshedUintDelegate();
            }
        }

        /// <summary>
        /// Copies only the value and its freshness; the link, key, schedule and request time stay
        /// this entry's own.
        /// </summary>
        public void CopyLiveDataFrom(OdEnt od)
        {
            CoEntValue = od.CoEntValue;
            UpdateReceived = od.UpdateReceived;
            Valid = od.Valid;
            SdoAbortErrorCode = od.SdoAbortErrorCode;
            LastUpdateTime = od.LastUpdateTime;
        }

        public uint TimeSinceLastUpdateMs { get { return (uint)(Environment.TickCount - LastUpdateTime); } }

        public ushort Index
        {
            get { return (ushort)(IndexSubIndex >> 8); }
        }

        public byte SubIndex
        {
            get { return (byte)(IndexSubIndex & 0xFF); }
        }

        /// <summary>
        /// Only when the download request is accepted does the entry take the new value, set the
        /// node waiting and clear Valid so the value gets read back; a false return leaves all
        /// state unchanged.
        /// </summary>
        public bool Write(uint value)
        {
            if (TheCanOpenNode == null) return false;
            if (TheCanOpenNode.CANOpen == null) return false;
            if (TheCanOpenNode.CANOpen.SdoDownloadRequest(TheCanOpenNode.MyNodeId, Index, SubIndex, Length, value))
            {
                CoEntValue = value;
                TheCanOpenNode.WaitingResponse = true;
                TheCanOpenNode.ResetTickLastMsgRequest();
                WriteSuccess = false;
                Valid = false;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Works the same as Write except that Valid is left as it was.
        /// </summary>
        public bool WriteDirectly(uint value)
        {
            if (TheCanOpenNode == null) return false;
            if (TheCanOpenNode.CANOpen == null) return false;
            if (TheCanOpenNode.CANOpen.SdoDownloadRequest(TheCanOpenNode.MyNodeId, Index, SubIndex, Length, value))
            {
                CoEntValue = value;
                TheCanOpenNode.WaitingResponse = true;
                TheCanOpenNode.ResetTickLastMsgRequest();
                WriteSuccess = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// lastRequestOd and WaitingResponse are set before the upload request is sent, and
        /// LastRequestTime is stamped after it; DidNotReceivedInitialAnswer measures from that
        /// stamp.
        /// </summary>
        public void AskRefresh()
        {
            if (TheCanOpenNode == null) return;
            if (TheCanOpenNode.CANOpen == null) return;
            UpdateReceived = false;
            ResetWaitTick();
            TheCanOpenNode.lastRequestOd = this;
            TheCanOpenNode.WaitingResponse = true;
            TheCanOpenNode.ResetTickLastMsgRequest();
            TheCanOpenNode.CANOpen.SdoUploadRequest(TheCanOpenNode.MyNodeId, Index, SubIndex);
            LastRequestTime = Environment.TickCount;
        }

        public string Key
        {
            get
            {
                // An empty key falls back to the hex of IndexSubIndex with no prefix or padding,
                // such as "200213".
                if (_key == "")
                {
                    return IndexSubIndex.ToString("X");
                }
                return _key;
            }
        }

        public string ValueString { get { return GetString; } }

        public object Obj { get { return GetObject; } }

        public EEntState EntState { get { return Valid ? EEntState.Valid : EEntState.Invalid; } }

        // The key and refresh state as the entries of Features.CanOpen.OdEntries give them (its
        // OdEntFloat derives from this entry).
        ZalmeMex.Features.Strings.IStrPtr IKey.Key { get { return ZalmeMex.Features.Strings.InternalStr.New(Key); } }

        int IRefresh.LastUpdateTime { get { return LastUpdateTime; } }

        uint IRefresh.TimeMsSinceLastUpdate { get { return TimeSinceLastUpdateMs; } }

        bool IRefresh.Valid { get { return Valid; } }
    }
}
