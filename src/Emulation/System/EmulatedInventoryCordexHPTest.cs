using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using ZalmeMex.Models;
using ZalmeMex.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory.Physical;
using EmulatedCordex4Kw = ZalmeMex.Features.Emulation.Nodes.EmulatedCordex4Kw;

namespace ZalmeMex.Emulation.System
{
    public class EmulatedInventoryCordexHPTest: EmulatedSystem
    {
        /// <summary>
        /// Builds a fixed inventory of one rack (id 5) holding one shelf (id 6). The factory
        /// registers both in the globals.
        /// </summary>
        public EmulatedInventoryCordexHPTest(CompasGlobals compasMonitoringGlobals)
            :base(compasMonitoringGlobals)
        {

            // create the rack structure.
            ChassisFactory chassisFactory = new ChassisFactory(_compasMonitoringGlobals);

            Chassis rack1 = chassisFactory.CreateRack(5);

            Chassis shelf1 = chassisFactory.CreateShelf(6);

            // The shelf is tied to the rack only through ParentId. This is set after both exist,
            // so rack1.Id is available.
            shelf1.ParentId = rack1.Id;
        }

        /// <summary>
        /// Ajoute des rectifieurs Cordex 4kW emulés sur un canal CANOpen
        /// </summary>
        /// <param name="channel">Canal CANOpen sur lequel on emule les rectifieurs</param>
        /// <param name="numberOfRectifiers">Nombre d'emu en mode CordexCO </param>
        public void AddEmulatedRectifiersWithCONodeToCANChannel(Equipment parent,uint channel, uint numberOfRectifiers)
        {
            // The last argument runs from 1 to numberOfRectifiers: 3 gives 1, 2 and 3, and 0 adds
            // nothing. channel must be a valid index into CanOpenList.
            for (uint i = 1; i <= numberOfRectifiers; i++)
            {
                new EmulatedCordex4Kw(_compasMonitoringGlobals, this.CanOpenList[(int)channel].CANDriverID * 1000 + i);
            }
        }
    }
}
