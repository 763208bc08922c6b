/*
 * Publishes the identity data of a CANopen node as description elements: product name, hardware
 * reference and revision, software reference, serial number and manufacturing date. Each element
 * takes its value source from a field of _node or from the node's object-dictionary entry. Four of
 * the six are flagged to appear on the dashboard by default.
 */
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.EquipmentBase;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public class LinkableIxdefenStdCanOpenNodeDesc : LinkableCollectionWithDifferentStartId
    {
        /// <summary>
        /// InitWithoutIdShifts takes every value source from this node, so it must hold a node
        /// before that call.
        /// </summary>
        private CanOpenNode _node;

        protected override void InitWithoutIdShifts()
        {
            // Element ids are 0, 1, 2, 3, 5 and 7; ids 4 and 6 are skipped in this collection.
            var elt0 = new ElementDescription(this,
                                              0,
                                              CStrGeneric.ProductName.StrPtr,
                                              _node.ProductName,
                                              "The commercial name of the extension card.")
                       {
                           InDashboardDefault = true
                       };

            var elt1 = new ElementDescription(this,
                                              1,
                                              CStrGeneric.HardwareReference.StrPtr,
                                              _node.HwInfo,
                                              "The hardware reference")
                       {
                           InDashboardDefault = true
                       };


            // Hardware revision and manufacturing date come from the node's object-dictionary
            // entry rather than from node fields, and they are not shown on the dashboard by
            // default.
            var elt2 = new ElementDescription(this,
                                              2,
                                              CStrGeneric.HardwareRevision.StrPtr,
                                              _node.TheObjDictStdLandatraEntry.OdHwRev,
                                              "The hardware revision");


            var elt3 = new ElementDescription(this,
                                              3,
                                              CStrGeneric.SoftwareReference.StrPtr,
                                              _node.SwInfo,
                                              "The software reference")
                       {
                           InDashboardDefault = true
                       };

            var elt5 = new ElementDescription(this,
                                              5,
                                              CStrGeneric.SerialNumber.StrPtr,
                                              _node.SerialNumber,
                                              "The serial number.")
                       {
                           InDashboardDefault = true
                       };

            var elt7 = new ElementDescription(this,
                                              7,
                                              CStrGeneric.ManufacturingDate.StrPtr,
                                              _node.TheObjDictStdLandatraEntry.MfgDates,
                                              "The production date."
                );
        }
    }
}
