/*
 * Binds a RemoteDcSystem equipment to an Almedex CANopen node and keeps one LinkableFoscV2 per
 * configured site slot. The private constructor, reached through BindWithRemotePowerFeedingSystem,
 * builds fifteen config-string entries whose triggers call OnConfigRemSiteChange, and that handler
 * does nothing until LinkWithNodeAlmedex has stored a node. LinkWithNodeAlmedex then links slot 0
 * to the DC system itself, relinks sites already in DicoRemoteSite and creates sites for non-empty
 * config strings. RefreshSlow later copies node and link availability into the Present flags of
 * the system and of each site.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;
using ZalmeMex.Inventory;
using ZalmeMex.Collections;


namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public class ProxyRemoteDcSystemAlmedex: ProxyEquipment
    {
        /// <summary>
        /// Indexed by remote-site number, with index 0 for the DC system itself; it stays null
        /// until LinkWithNodeAlmedex sizes it from the node's FosOdEntries, which is why
        /// RefreshSlow checks it before use.
        /// </summary>
        public LinkableFoscV2[] LinkableFoscs;
        
        private NodeRpfsAlmedexV2 _nodeAlmedex;
        private readonly RemoteDcSystem _remoteDcSystem;
        private readonly EntStringCfWithTrigger[] _remoteSiteConfigs;
        private readonly EntUintCfWithOnChange _entNumberOfRemoteSite;


        public NodeRpfsAlmedexV2 NodeAlmedex
        {
            get { return _nodeAlmedex; }
        }

        private ProxyRemoteDcSystemAlmedex(RemoteDcSystem rem)
            :
            base(rem)
        {
            // Fifteen slots: slot 0 for the DC system and slots 1 to 14 for remote sites, which is
            // the range the loop in OnConfigRemSiteChange walks.
            _remoteSiteConfigs = new EntStringCfWithTrigger[15];
            _remoteDcSystem = rem;

            _remoteDcSystem.AutoRemoveIfAbsent = false;

            _entNumberOfRemoteSite = new EntUintCfWithOnChange(3, 0, 14, OnConfigRemSiteChange);
            for (int i = 0; i < _remoteSiteConfigs.Length; i++)
            {
                // Only slots 0 to 2 get default strings; the other slots start empty, so
                // OnConfigRemSiteChange creates no site for them until a string is set.
                string defValue = "";
                if (i == 0) defValue = "1,U";
                else if (i == 1) defValue = "L,2";
                else if (i == 2) defValue = "L,L";

                _remoteSiteConfigs[i] = new EntStringCfWithTrigger(defValue, OnConfigRemSiteChange);
            }

            BindedEqu.InitTableAll();

        }
        private void OnConfigRemSiteChange()
        {
            // Config triggers can fire before LinkWithNodeAlmedex; until a node exists, nothing is
            // created.
            if (_nodeAlmedex == null) return;

            // Starts at 1 because slot 0 describes the DC system itself and is linked in
            // LinkWithNodeAlmedex.
            for (int i = 1; i < 15; i++)
            {
                // Only missing sites are created, because a slot whose key is already in
                // DicoRemoteSite is skipped. Repeated triggers therefore add no duplicate links,
                // and clearing a string later leaves an existing site in place.
                if (_remoteSiteConfigs[i].Value != "" && !_remoteDcSystem.DicoRemoteSite.ContainsKey((uint)i))
                {
                    RemoteSite remSite = RemoteSite.CreateOrGetFromDeviceInventory(CompasGlobals, _remoteDcSystem, (uint)i, 0);

                    ProxyRemoteSiteGeneric proxy = ProxyRemoteSiteGeneric.BindeWithRemoteSiteGeneric(remSite);
                    proxy.AddRemSiteDescription();

                    // The link shares the slot's config entry and is stored under the site number,
                    // which lets RefreshSlow find it by the same key it reads from DicoRemoteSite.
                    LinkableFoscV2 lcfos = new LinkableFoscV2(BindedEqu.CompasMonitoringGlobals, (uint)i, this, _remoteSiteConfigs[i]);

                    LinkableFoscs[i] = lcfos;

                    lcfos.InitAndGetCollection(null, 0).LinkWithEquipment(remSite);
                }
            }
        }
        private void ForceRebindRemoteSites()
        {
            // Gives every site already present in DicoRemoteSite a fresh link. The dictionary key
            // serves as the index into both _remoteSiteConfigs and LinkableFoscs.
            foreach (KeyValuePair<uint, RemoteSite> item in _remoteDcSystem.DicoRemoteSite)
            {
                LinkableFoscV2 lcfos = new LinkableFoscV2(BindedEqu.CompasMonitoringGlobals, item.Key,
                    this, _remoteSiteConfigs[item.Key]);

                LinkableFoscs[item.Key] = lcfos;

                lcfos.InitAndGetCollection(null, 0).LinkWithEquipment(item.Value);
            }
        }

        public override void RefreshSlow()
        {
            // The system counts as present until slot 0 has a link; after that it is present only
            // when both the node and the slot-0 link report available.
            bool present = true;
            if (LinkableFoscs != null && LinkableFoscs.Length > 0 && LinkableFoscs[0] != null)
            {
                present = NodeAlmedex.IsAvailable && LinkableFoscs[0].IsAvailable();
            }
            BindedEqu.Present = present;

            // Sites without a stored link keep their current Present value; linked sites follow
            // the node and their own link, like slot 0 above.
            foreach (KeyValuePair<uint, RemoteSite> item in _remoteDcSystem.DicoRemoteSite)
            {
                if (LinkableFoscs != null && LinkableFoscs[item.Key] != null)
                {
                    item.Value.Present = NodeAlmedex.IsAvailable && LinkableFoscs[item.Key].IsAvailable();
                }
            }
        }

        public override string DefaultSchematicViewHtml()
        {
            return "view_remote_dc_system_almedex.html";
        }

        public static ProxyRemoteDcSystemAlmedex BindWithRemotePowerFeedingSystem(RemoteDcSystem rem)
        {
            return new ProxyRemoteDcSystemAlmedex(rem);
        }

        /// <summary>
        /// Order matters here: _nodeAlmedex must be set before OnConfigRemSiteChange runs, and
        /// LinkableFoscs must be allocated before ForceRebindRemoteSites or OnConfigRemSiteChange
        /// writes into it. The method always returns true.
        /// </summary>
        public bool LinkWithNodeAlmedex(NodeRpfsAlmedexV2 nodeRpfsAlmedex)
        {
            _nodeAlmedex = nodeRpfsAlmedex;

            _nodeAlmedex.EquipmentSimpleLink = BindedEqu;

            BindedEqu.Present = true;


            LinkableIxdefenStdCanOpenNodeDesc linkCanopen = new LinkableIxdefenStdCanOpenNodeDesc(_nodeAlmedex);
            linkCanopen.InitAndGetCollection(BindedEqu.CollectionOfLinkable, 1, 0, 0, 0, 0).LinkWithEquipment(BindedEqu);

            new ElementDescription(BindedEqu,
                21,
                InternalStr.New("Software Version Detail"),
                CStrGeneral.Description,
                CStrGeneral.ProductInfo,
                nodeRpfsAlmedex.OdSoftwareVersion,
                "");

            LinkableFoscs = new LinkableFoscV2[_nodeAlmedex.FosOdEntries.Length];


            LinkableFoscV2 lcfos = new LinkableFoscV2(BindedEqu.CompasMonitoringGlobals, 0, this, _remoteSiteConfigs[0]);

            LinkableFoscs[0] = lcfos;

            lcfos.InitAndGetCollection(null, 0).LinkWithEquipment(BindedEqu);


            // Rebinding comes first, so OnConfigRemSiteChange, which skips keys already present,
            // only adds sites that are not yet known.
            if (_remoteDcSystem.DicoRemoteSite.Count > 0) ForceRebindRemoteSites();

            OnConfigRemSiteChange();

            return true;
        }

        public override void InitTableDescription()
        {
        }
        public override void InitTableConfig()
        {
            new ElementConfig(BindedEqu,
                1,
                InternalStr.New("Number of Remote Site"),
                CStrGeneric.Global,
                null,
                SomeEnum.Unit.NoneString,
                _entNumberOfRemoteSite,
                "");

            // Config ids run from 10 to 24, one per slot; for example, slot 3 gets id 13 and the
            // label "Remote Site 3".
            for (uint i = 0; i < _remoteSiteConfigs.Length; i++)
            {
                new ElementConfig(BindedEqu,
                                  10 + i,
                                  InternalStr.New("Config String"),
                                  CStrGeneric.Global,
                                  InternalStr.New("Remote Site " + i),
                                  SomeEnum.Unit.NoneString,
                                  _remoteSiteConfigs[i],
                                  "");
            }
        }
    }
}
