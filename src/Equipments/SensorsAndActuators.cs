using ZalmeMex.EquipmentProxy;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
    public partial class SensorsAndActuators : Equipment
    {
        public SensorsAndActuators(uint anID, Equipment parent, uint equUid)
            : base(parent, EquStdInfo.InfoSensorsAndActuators, anID, equUid)
        {
        }

        /// <summary>
        /// Accès typé au proxy, peut etre nécessaire de définir un proxy spécifique
        /// </summary>
        public ProxySensorsAndActuators ProxySA = null;

        /// <summary>
        /// Returns the existing equipment for this parent, id and uid when the inventory has one.
        /// Otherwise it creates a new one.
        /// </summary>
        static public SensorsAndActuators CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            SensorsAndActuators myEq = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoSensorsAndActuators, anID, equUid) as SensorsAndActuators;
            if (myEq == null)
            {
                myEq = new SensorsAndActuators(anID, parent, equUid); 
            }
            return myEq;
        }

        /// <summary>
        /// Only CANopen nodes and the 1-Wire controller are accepted. Each accepted device replaces ProxySA with a
        /// fresh proxy linked to it, and any other device returns false.
        /// </summary>
        public override bool NotifyNewIDevice(IDevice devNew)
        {
            CanOpenNode myCoDev = devNew as CanOpenNode;

            if (myCoDev != null)
            {
                this.ProxySA = new ProxySensorsAndActuators(this);
                this.ProxySA.LinkWithNode(myCoDev);
                return true;
            }
            ZalmeMex.OneWire.OneWireController oneWireController = devNew as ZalmeMex.OneWire.OneWireController;
            if (oneWireController != null)
            {
                this.ProxySA = new ProxySensorsAndActuators(this);
                this.ProxySA.LinkWithOneWireController(oneWireController);
                return true;
            }
            return false;
        }
    }
}
