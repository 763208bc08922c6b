using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Equipments.Parts;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Features.License;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.SnmpDevices{
	/// <summary>
	/// Base for SNMP-polled devices. The poll loop calls RefreshSlow, which sends at most ten OIDs
	/// per call and rebuilds the pending list only once it is empty and the next due time has come.
	/// </summary>
	public abstract class SnmpDevice: IDevice {

        #region memberVariablesAndConstructors

        protected readonly LinkableElements LinkableElements=new LinkableElements();
        public CompasGlobals CompasMonitoringGlobals;
        public Dictionary<string, EntrySNMP> EntriesSnmp = new Dictionary<string, EntrySNMP>();
        public Dictionary<string, IEntry> DicoEntries = new Dictionary<string, IEntry>();
        public Dictionary<string, SNMPTrapOid> EntriesSnmpTrap = new Dictionary<string, SNMPTrapOid>();
        public DeviceInfoSNMP DeviceInfoSnmp;
        public static string MyType = "undefined";
        public static string MySubType = "undefined";
        public List<EntrySNMP> EntriesToUpdate=new List<EntrySNMP>();
        private SnmpRequest snmpRequest;
        /// <summary>
        /// Next tick at which UpdateEntriesToUpdate may rescan entries. It is compared by
        /// subtraction, so the Environment.TickCount wrap after about 24.9 days does not stall
        /// polling.
        /// </summary>
        public int GlobalNextTick = Environment.TickCount;

        public SnmpDevice(CompasGlobals compasMonitoringGlobals,DeviceInfoSNMP deviceInfoSnmp ) {
            CompasMonitoringGlobals = compasMonitoringGlobals;
            DeviceInfoSnmp = deviceInfoSnmp;
            Info = DeviceInfoSnmp;
            // The trap manager is shared through the globals, so only the first device constructed
            // starts it.
            if (!compasMonitoringGlobals.SnmpTrapManager.IsActive) 
                compasMonitoringGlobals.SnmpTrapManager.Init();
            
        }

        #endregion


        // -----------------------------------------------
        #region static methods
        // -----------------------------------------------

        /// <summary>
        /// used to make default device info, to construct generic device from scratch
        /// </summary>
        /// <returns></returns>
        public static DeviceInfoSNMP GetDefaultDeviceInfo(uint index) {
            // Port 161 is the standard SNMP agent port. Address and community are left empty for
            // the caller to fill in.
            var info = new DeviceInfoSNMP(index, "",161, MyType,MySubType,"");
            return info;
        }

        #endregion


        // -----------------------------------------------
        #region snmp entries methods, generic for snmp device
        // -----------------------------------------------

        /// <summary>
        /// masterSnmp loop is calling this method
        /// </summary>
        public void RefreshEntries() {
            // -- create a list of slave device items to refresh in one masterDevice.AskRefresh method
            var l = new List<string>();
            int n = 0;

            // defini le nb max d'item a demander, permet de gerer le RefrecentenCyclerTime pour ne pas utiliser tout le cpu
            const int maxItemToAskAtOnce = 10;

            // The cap keeps one SNMP request to ten OIDs. For example, 25 pending entries take
            // three calls: 10, 10, then 5.
            for (int i = 0; i < EntriesToUpdate.Count && i<maxItemToAskAtOnce; i++) {
                var eSNMP = EntriesToUpdate[i]; 
                l.Add(eSNMP.Oid);
                n++;
                // The entry is marked as in progress before the request, so a reply with fewer
                // objects still leaves every asked entry marked.
                eSNMP.AskRefreshOnGoing();
            }
            // Taken items are always the first n, so removing index 0 n times drops exactly them
            // and keeps the rest in order.
            for (int i = 0; i < n; i++) {
                EntriesToUpdate.RemoveAt(0);
            }
            // The request object is built once from the device info. Later changes to address,
            // port or community are not picked up.
            if (snmpRequest==null) snmpRequest=new SnmpRequest(DeviceInfoSnmp.IpAddress,DeviceInfoSnmp.Port,DeviceInfoSnmp.ReadCommunity);
            // -- si non vide demander  refresh l
            if (l.Count>0) {
                var result = snmpRequest.MakeSnmpRequest(l);
                // all item have been already setup in the LastOnlineSinceLastCheckCounter
                foreach (var snmpObject in result) {
                    // The indexer throws if the reply holds an OID that is not in EntriesSnmp.
                    EntriesSnmp[snmpObject.Oid].NewRefresh(snmpObject.Value);
                }
            }
            // The list is refilled only after it has been fully drained, so no entry is queued
            // twice within one cycle.
            if (EntriesToUpdate.Count==0) UpdateEntriesToUpdate();
            
        }

        #region snmptrap manager

        /// <summary>
        /// manage only items wich are interesting for this device
        /// </summary>
        /// <param name="objlist"></param>
        public void ManageTrap(nsoftware.IPWorksSSNMP.SnmptrapmgrTrapEventArgs trap, nsoftware.IPWorksSSNMP.SNMPObjectList objlist) {
            // Trap objects whose OID this device does not know are ignored. Several devices can
            // share one trap stream.
            foreach (nsoftware.IPWorksSSNMP.SNMPObject so in objlist)
                if (EntriesSnmp.ContainsKey(so.Oid))
                    EntriesSnmp[so.Oid].NewRefresh(so.Value);
        }

        #endregion

        public void UpdateEntriesToUpdate() {
            // Nothing is queued while items are still pending.
            if (EntriesToUpdate.Count>0) return;
            int n = Environment.TickCount;
            // The rescan is skipped until GlobalNextTick is reached. Subtraction keeps the check
            // correct across tick wrap.
            if (GlobalNextTick - n > 0) return;


            // set new value, just before because when equip has default item id, when using snmp directly then
            //  there are multiple querries AskRefresh during the course of the following, which addd entries into entriesToUpdate..
            // DO NOT TRUST n in the following direct method call

            GlobalNextTick = Environment.TickCount + 1000;

            foreach (var eSNMP in EntriesSnmp.Values) {
                int itemTick = eSNMP.NextTick;
                // A refresh time of 0 means the entry is never polled on the timer. It can still
                // change through traps.
                if (eSNMP.RefreshTimems != 0) {
                    // The entry is overdue against the tick n taken before the scan. It is queued
                    // and its wait timer is restarted.
                    if (itemTick - n < 0) {
                        EntriesToUpdate.Add(eSNMP);
                        eSNMP.ResetWaitTick();
                    } else {
                        // The next scan time is lowered to the earliest entry not yet due. For
                        // example, with n=5000, GlobalNextTick=6000 and NextTick=5400, the next
                        // scan runs at 5400.
                        if (itemTick - GlobalNextTick < 0) GlobalNextTick = itemTick;
                    }
                }
            }

        }
        #endregion

        #region IDeviceOfDeviceRTD members

        public DeviceInfo Info {
            get { return info; }
            set { info = value; }
        }

        private DeviceInfo info;

        public Dictionary<string, IEntry> Entries {
            get { return DicoEntries; }
        }

        public void RefreshSlow() {
            RefreshEntries();
        }

        public virtual void AutoCreateEquipmentTables(Equipment equipment) {
        }

        public Equipment EquipmentSimpleLink {
            get { return equipmentSimpleLink; }
            // EquIndex 0 marks the device as linked to no equipment.
            set {
                equipmentSimpleLink = value;
                if (equipmentSimpleLink!=null)
                    DeviceInfoSnmp.EquIndex = equipmentSimpleLink.Info.Index;
                else
                    DeviceInfoSnmp.EquIndex = 0;
            }
        }
        private Equipment equipmentSimpleLink;

        public bool IsAvailable {
            get { return true; } // snmp device always available for access
        }

        public SomeEnum.DevStatus DevStatus {
            get {
                return SomeEnum.DevStatus.Ok;
            }
        }

        public bool EqualTo(IDevice idev) {
            // -- not implemented 
            return false;
        }

        /// <summary>
        /// The licence an SNMP device needs to be integrated (IManageMyIntegration), as its newer
        /// version EthernetSnmpDevice (an EthernetDevice) asks.
        /// </summary>
        public virtual LicInfo RequiredLicence() {
            return LicInfo.EquipmentPackGardera;
        }

        #endregion


    }
}
