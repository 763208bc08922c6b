using System;
using System.Collections.Generic;

using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Elements;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.EquipmentProxy
{
    public class ProxyRemotePowerFeedingSystem : ProxyEquipment
    {
        #region struct and variable
        public List<uint> ListOfMonitoredSites;
        public List<uint> ListOfPoweredSiteId;
        public List<uint> ListOfAllSites;
        public List<uint> ListOfPoweredSiteIdWithPossibleFeedProblem;
        public uint NumberOfUpConverterFailure;
        public uint NumberOfSlotWithFailure;
        uint _numberOfUpConvertersByShelfAtStartup;

        public ConfigurExtRfs _theconfig;

        public struct ConfigurExtRfs
        {
            public EntUintCf NumberOfCem03ByShelf;
        }

        readonly RemotePowerFeedingSystem _remotePowerFeeding;
        #endregion

        #region constructor
        public ProxyRemotePowerFeedingSystem(RemotePowerFeedingSystem rem)
            : base(rem)
        {
            this.ListOfMonitoredSites = new List<uint>();
            this.ListOfPoweredSiteId = new List<uint>();
            this.ListOfAllSites = new List<uint>();
            this.ListOfPoweredSiteIdWithPossibleFeedProblem = new List<uint>();

            this._theconfig = new ConfigurExtRfs();
            // The range is 1 to 4, with a default of 1. This matches the cases handled in
            // LinkWithCentralNode.
            this._theconfig.NumberOfCem03ByShelf = new EntUintCf(BindedEqu, "NumberOfCEM03ByShelf", 1, 1, 4);

            this._remotePowerFeeding = rem;
            BindedEqu.InitTableAll();
            // This back-reference lets the equipment reach this proxy. It is set after the tables
            // are initialised.
            rem.ProxyRfs = this;

            // Must remember the value used at start up (to check if it was modified by system admin)
            _numberOfUpConvertersByShelfAtStartup = (uint)_theconfig.NumberOfCem03ByShelf.Obj;
        }
     #endregion

        #region Public method
        /// <summary>
        /// Refresh the remote Sites list from the Up Converter in DicoUpConverterSystem.
        /// if a site in the list is absent from it, the flag 'present' is set to false
        /// Warning : the remote Sites are never destroyed
        /// </summary>
        public void RefreshRemoteSitesDico()
        {
            List<uint> listOfAllSites = new List<uint>();
            
            foreach (UpConverterSystem up in this._remotePowerFeeding.DicoUpConverterSystem.Values)
            {
                if (up.ProxyTyped != null)
                {
                    // The relation table is scanned as 17 shelves by 4 slots. A cell holding 0 is
                    // treated as empty.
                    for (int sh = 0; sh < 17; sh++)
                    {
                        for (int sl = 0; sl < 4; sl++)
                        {
                            uint siteId = up.ProxyTyped.RackSiteRelation[sh, sl];
                            // Each site id is taken once, even when several slots or up-converters
                            // feed it. The inventory lookup is done only on first sight.
                            if (!listOfAllSites.Contains(siteId) && (siteId != 0))
                            {
                                listOfAllSites.Add(siteId);
                                if (!this._remotePowerFeeding.DicoRemoteSite.ContainsKey(siteId))
                                {
                                    RemoteSite.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, this._remotePowerFeeding, siteId, 0);
                                }
                            }
                        }
                    }
                }        
            }
            // The list is rebuilt and then swapped in, so readers never see a half-filled list.
            this.ListOfAllSites = listOfAllSites;
            foreach (uint key in this._remotePowerFeeding.DicoRemoteSite.Keys)
            {
                if (!listOfAllSites.Contains(key))
                {
                    // Sites are marked absent and never removed. A site that comes back is not set
                    // present again here.
                    this._remotePowerFeeding.DicoRemoteSite[key].Present = false;
                }
            }
        }

        /// <summary>
        /// request a binding between this proxy and the address specified in node
        /// the proxy will contain the proxies of the trails belonging to the line.
        /// </summary>
        /// <param name="node"> Central Node we are looking for </param>
        /// <returns> true if this line has the given address </returns>
        public bool LinkWithCentralNode(NodeCentral node)
        {
            uint addressUpConverter = 0;
            bool is_the_right_up = false;
            bool is_incorrectnumber = false;

            switch ((uint)_theconfig.NumberOfCem03ByShelf.Obj)
            {
                case 1:
                    // Node 100 maps to up-converter 1, node 99 to 2, node 97 to 4. Unsigned
                    // arithmetic: a node id above 101 wraps to a huge address instead of going
                    // negative.
                    addressUpConverter = 100 - node.MyNodeId+1; //ex: central node 100, 99, 98, 97... ----> up converter #1, 2, 3, 4 .....
                    is_the_right_up = true;
                    break;
                case 2:
                    // With two cards per shelf, nodes 100 and 99 both give address 1. Only the
                    // even node (100) may create the up-converter; the odd one only links to it.
                    addressUpConverter = (100 - node.MyNodeId) / 2 + 1; //ex: central node 100, 99, 98, 97... ----> up converter #1, 1, 2, 2 .....
                    if ((node.MyNodeId % 2) == 0)
                    {
                        is_the_right_up = true;
                    }
                    break;
                case 3:
                    // With three cards per shelf, nodes 100, 99 and 98 give address 1. Only a node
                    // with id minus 1 divisible by 3 may create it; 100 qualifies because 99 % 3
                    // is 0.
                    addressUpConverter = (100 - node.MyNodeId) / 3 + 1; //ex: central node 100, 99, 98, 97... ----> up converter #1, 1, 1, 2 .....
                    if (((node.MyNodeId - 1) % 3) == 0)
                    {
                        is_the_right_up = true;
                    }
                    break;
                case 4:
                    // With four cards per shelf, nodes 100 to 97 give address 1 and 96 gives
                    // address 2. Only ids divisible by 4 (100, 96, ...) may create the
                    // up-converter.
                    addressUpConverter = (100 - node.MyNodeId) / 4 + 1; //ex: central node 100, 99, 98, 97... ----> up converter #1, 1, 1, 1, 2 .....
                    if ((node.MyNodeId % 4) == 0)
                    {
                        is_the_right_up = true;
                    }
                    break;
                default:
                    // Outside 1..4 no up-converter is created, and the loop below is skipped, so
                    // the method returns false.
                    is_incorrectnumber = true;//nodes should not be present in the inventory files
                    break;
            }

            //if we are looking for a valid up converter and it does not exist we create it
            if ( (is_the_right_up==true) && (!this._remotePowerFeeding.DicoUpConverterSystem.ContainsKey(addressUpConverter)) )
            {
                UpConverterSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals,this._remotePowerFeeding, addressUpConverter, 0);
            }

            if (is_incorrectnumber == false)
            {
                foreach (UpConverterSystem upconverter in this._remotePowerFeeding.DicoUpConverterSystem.Values)
                {
                    if (upconverter.ProxyTyped != null)
                    {
                        // The first up-converter that accepts the node ends the search. A node is
                        // linked to at most one up-converter.
                        if (upconverter.ProxyTyped.LinkWithCentralNodeIfMatch(node) == true)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
       /// <summary>
       /// returns the number of power lines connected to specified site, 
       /// if the parameters are incoherent it goes on with no error
       /// </summary>
       /// <param name="anid"> site id of the site (ex : 311) </param>
       /// <returns> the number of power lines connected to this site </returns>
       public uint GetNumberOfPowerLineConnectedToSiteID(UInt32 anid)
        {
            uint nbOfPowerLine = 0;
            foreach (UpConverterSystem up in this._remotePowerFeeding.DicoUpConverterSystem.Values)
            {
                // Like the other loops, an up-converter without a proxy is skipped.
                if (up.ProxyTyped != null)
                    nbOfPowerLine += up.ProxyTyped.GetNumberOfPowerLineConnectedToSiteID(anid);              
            }
            return nbOfPowerLine;
        }
        #endregion

        #region protected methods
        public override void InitTableDescription()
        {
            TableDescription.Clear();
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2);
        }

        public override void InitTableAlarm()
        {
        }

        public override void InitTableData()
        {
        }

        public override void InitTableConfig()
        {
            new ElementConfig(BindedEqu,
                       1,
                       "Number of CEM03 By Shelf",
                       "Up Converters",
                       "",
                       SomeEnum.Unit.None,
                       this._theconfig.NumberOfCem03ByShelf,
                       "Maximum number of CEM03 cards that are authorized by shelf.  This parameter value must be comprised between 1 and 4.");
        }

        public override void InitTableControl()
        {
        }

        public override void RefreshSlow()
        {
            // Present while refreshed, as the CAR DC system's proxy without an MCU (one loaded from devices.xml
            // starts absent and no device links it again).
            _remotePowerFeeding.Present = true;
            // The totals are built in local lists and assigned at the end, so the public fields
            // change together.
            List<uint> monitoredSitesId = new List<uint>();
            List<uint> poweredSiteIdId = new List<uint>();
            List<uint> poweredSiteIdWithPossibleFeedProblemId = new List<uint>();
            uint upConverterFailure = 0;
            uint slotWithFailure = 0;

            foreach (UpConverterSystem upConv in this._remotePowerFeeding.DicoUpConverterSystem.Values)
            {
                if (upConv.ProxyTyped == null) continue;
                // A site fed or monitored by several up-converters is counted once in each list.
                foreach (uint site in upConv.ProxyTyped.ListOfPoweredSiteId)
                {
                    if (!poweredSiteIdId.Contains(site)) poweredSiteIdId.Add(site);
                }
                foreach (uint site in upConv.ProxyTyped.ListOfMonitoredSiteId)
                {
                    if (!monitoredSitesId.Contains(site)) monitoredSitesId.Add(site);
                }
                foreach (uint site in upConv.ProxyTyped.ListOfPoweredSiteIdWithPossibleFeedProblem)
                {
                    if (!poweredSiteIdWithPossibleFeedProblemId.Contains(site)) poweredSiteIdWithPossibleFeedProblemId.Add(site);
                }
                upConverterFailure += upConv.ProxyTyped.NumberOfUpConverterFailure;
                slotWithFailure += upConv.ProxyTyped.NumberOfSlotWithFailure;
            }
            // The monitored and powered lists are sorted, but the possible-feed-problem list keeps
            // its discovery order.
            monitoredSitesId.Sort();
            poweredSiteIdId.Sort();
            this.ListOfMonitoredSites = monitoredSitesId;
            this.ListOfPoweredSiteId = poweredSiteIdId;
            this.ListOfPoweredSiteIdWithPossibleFeedProblem = poweredSiteIdWithPossibleFeedProblemId;
            this.NumberOfUpConverterFailure = upConverterFailure;
            this.NumberOfSlotWithFailure = slotWithFailure;

            // must update the number of configured power lines on each RemoteSite, after the refresh of the different proxymodems
            foreach (RemoteSite rs in this._remotePowerFeeding.DicoRemoteSite.Values)
            {
                // This runs after the totals loop, as the existing comment asks, so each site gets
                // its line count from the refreshed up-converter proxies.
                rs.ProxyRS.NumberOfConfiguredPowerLine = this.GetNumberOfPowerLineConnectedToSiteID(rs.Id);
            }

            // Alarms reboot
            if ((uint)_theconfig.NumberOfCem03ByShelf.Obj != this._numberOfUpConvertersByShelfAtStartup)
            {
                BindedEqu.AddEvent(new ElementEvent(BindedEqu.GetUniqueEventId(), "Remote power feeding system configuration has been changed.  Reboot to take into account the new configuration", SomeEnum.SeverityType.Major));
                this._numberOfUpConvertersByShelfAtStartup = (uint)_theconfig.NumberOfCem03ByShelf.Obj;
                // The new cards-per-shelf value only affects node-to-up-converter mapping after a
                // reboot, because up-converters already created stay in place.
                BindedEqu.CompasMonitoringGlobals.Site.ProxyS.MustReboot = true;
            }
        }
        #endregion
    }
}
