/*
 * Finds or creates the DC system converter equipment in the device inventory and links converter
 * nodes to it. The static CreateOrGetFromDeviceInventory reuses an inventory entry matching
 * parent, type info, ID and UID, and only builds a new one if none is found, while Get only looks
 * the entry up. When a new device appears, NotifyNewIDevice passes converter nodes to the lazily
 * built proxy, which applies the default matching rules. When the sub-equipment list changes, the
 * converter and sensor/actuator dictionaries are rebuilt.
 */
using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments {
    public partial class DCSystemConverter : Equipment {
        public DCSystemConverter(Equipment parent, uint anID, uint equUid)
            : base(parent, EquStdInfo.InfoDCSystemConverter, anID, equUid)
        {
            // Created here so the dictionary is never null when ExecuteOnSubEquipmentListChanged
            // passes it by ref to UpdateDicoOfType.
            DicoOfConverters = new Dictionary<uint, Converter>();
        }

        /// <summary>
        /// Converters under this equipment, keyed by uint; rebuilt by UpdateDicoOfType whenever the
        /// sub-equipment list changes.
        /// </summary>
        public Dictionary<uint, Converter> DicoOfConverters;

        #region Accès aux variables propre à l'équipement
        private ProxyDcSystemConverterCordex _ProxyDCSystemConverterCordex;
        public ProxyDcSystemConverterCordex ProxyDCSystemConverterCordex {
            get {
                // Built on first access rather than in the constructor, so the proxy gets the
                // fully constructed equipment.
                if (_ProxyDCSystemConverterCordex == null) {
                    _ProxyDCSystemConverterCordex = new ProxyDcSystemConverterCordex(this);
                }
                return _ProxyDCSystemConverterCordex;
            }
        }
        #endregion
        public uint _tableEventMaxLengthByRectifier;

        #region équipement
        public static DCSystemConverter CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid) {
            // The "as" cast gives null both when nothing matches and when the matching entry is
            // not a DCSystemConverter; in either case a new instance is built below.
            DCSystemConverter newDcSystemConverters = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoDCSystemConverter, anID, equUid) as DCSystemConverter;
            if (newDcSystemConverters == null) {
                newDcSystemConverters = new DCSystemConverter(parent, anID, equUid);
            }
            return newDcSystemConverters;
        }

        public static DCSystemConverter Get(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid) {
            // Unlike CreateOrGetFromDeviceInventory, nothing is created here, so callers must
            // handle a null result.
            DCSystemConverter newDcSystemConverters = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoDCSystemConverter, anID, equUid) as DCSystemConverter;
            return newDcSystemConverters;
        }

        public override bool NotifyNewIDevice(IDevice devNew) {
            var newNodeConverterCordex = devNew as NodeConverterCordex;
            // Only converter nodes of this type are claimed (return true); any other device
            // returns false.
            if (newNodeConverterCordex != null) {
                ProxyDCSystemConverterCordex.AddNodeConverterIfMatchesDefaultRules(newNodeConverterCordex);
                return true;
            }
            return false;
        }

        public override void ExecuteOnSubEquipmentListChanged() {
            UpdateDicoOfType(ref DicoOfSensorsAndActuators);
            UpdateDicoOfType(ref DicoOfConverters);
        }
        #endregion
    }
}
