/*
 * Models a rectifier that belongs to a DcSystem and creates, on demand, a Car or a Cordex proxy
 * depending on which CAN node kind appears. CreateOrGetFromDeviceInventory reuses an inventory
 * instance, or builds a new one only under a DcSystem parent and creates proxies to match the ones
 * the parent already has. NotifyNewIDevice makes sure both the rectifier's proxy and the DC
 * system's proxy exist before linking the node. NotifyRemovalOfIDevice marks the rectifier absent
 * before it unlinks and drops the Cordex proxy.
 */
using System;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

using ZalmeMex.Monitoring;
using ZalmeMex.EquipmentProxy;

namespace ZalmeMex.Equipments
{
    public partial class Rectifier : Equipment
    {
        /// <summary>
        /// Passes the DC system to the base as the parent and keeps a typed reference to it for the
        /// proxy checks.
        /// </summary>
        public Rectifier(uint anID, DcSystem dcSystem, uint equUid)
            : base(dcSystem, EquStdInfo.InfoRectifier, anID, equUid)
        {
            MyDCSystem = dcSystem;
        }

        public DcSystem MyDCSystem;
        ProxyRectifierCar _proxyRectifierCar = null;
        ProxyRectifierCordex _proxyRectifierCordex = null;
        public ProxyRectifierCar ProxyRectifierCar { get { return _proxyRectifierCar; } }
        public ProxyRectifierCordex ProxyRectifierCordex { get { return _proxyRectifierCordex; } }

        /// <summary>
        /// The DPC rectifier proxy bound to this rectifier, null when it has none.
        /// </summary>
        public ProxyRectifierDpc ProxyRectifierDpc { get { return Proxy as ProxyRectifierDpc; } }
        
        /// <summary>
        /// Returns null when the inventory has no match and parent is not a DcSystem.
        /// </summary>
        public static Rectifier CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            // does the Rectifier already exist in the inventory
            Rectifier anRectifier =FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoRectifier, anID, equUid) as Rectifier;
            if (anRectifier == null) 
            {
                // a Rectifier instance must exist only with a DCSystem instance as its parent
                DcSystem dcSystem = parent as DcSystem;
                if (dcSystem != null)
                {
                    anRectifier = new Rectifier(anID, dcSystem, equUid);
                    if (dcSystem.ProxyDCSystemCar != null)
                    {
                        anRectifier.CheckProxyCar();
                    }
                    if (dcSystem.ProxyDCSystemCor != null)
                    {
                        anRectifier.CheckProxyCordex();
                    }
                }
            }
            if(anRectifier != null && anRectifier.Info.Index == 0)
            {
                GC.KeepAlive(anRectifier);
            }
            
            return anRectifier;
        }

        /// <summary>
        /// Cordex nodes are tested before Car nodes, and any other device returns false.
        /// </summary>
        public override bool NotifyNewIDevice(IDevice devNew)
        {
          
            NodeRectifierCordex nodr = devNew as NodeRectifierCordex;
            if (nodr != null)
            {
                CheckProxyCordex();
                // The parent DC system's proxy is ensured before the link is made, in the same
                // order as for Car nodes.
                MyDCSystem.CheckProxyCordex();
                ProxyRectifierCordex.LinkWithCANNodeRectifier(nodr);
                return true;
            }

            NodeRectifierCar nodc = devNew as NodeRectifierCar;
            if (nodc != null)
            {
                CheckProxyCar();
                MyDCSystem.CheckProxyCar();
                ProxyRectifierCar.LinkWithCANNodeRectifier(nodc);
                return true;
            }
            return false;
        }
        /// <summary>
        /// For a Car node it returns true but leaves the Car proxy in place and Present unchanged.
        /// </summary>
        public override bool NotifyRemovalOfIDevice(IDevice devNew)
        {
            NodeRectifierCordex nodr = devNew as NodeRectifierCordex;
            if (nodr != null)
            {
                // There may be a race condition, the CORDEX object is removed from the inventory
                // and is destroyed. But the proxy may still want to execute
                // So we suppress the CORDEX object first
                this.Present = false;
                this.ProxyRectifierCordex.UnlinkWithCANNodeRectifier(nodr);
                // Clearing the field lets CheckProxyCordex build a new proxy if a Cordex node
                // appears again.
                this._proxyRectifierCordex = null;
                return true;
            }
            NodeRectifierCar nodc = devNew as NodeRectifierCar;
            if (nodc != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Creates the proxy only when none exists, so repeated calls keep the same instance.
        /// </summary>
        void CheckProxyCordex()
        {
            if (ProxyRectifierCordex == null)
            {
                _proxyRectifierCordex = new ProxyRectifierCordex(this);
            }
        }

        public void CheckProxyCar()
        {
            if (ProxyRectifierCar == null)
            {
                _proxyRectifierCar = new ProxyRectifierCar(this);
            }
        }
    }
}
