using ZalmeMex.Elements;

namespace ZalmeMex.EquipmentProxy {
    /// <summary>
    /// Proxy equipment that associates functions to the equipment to read the EntDescriptionReference
    /// or the DescriptionReference.
    /// Either by using the EntDescriptionReference entry, or the
    /// abstracted DescriptionReference() function.
    /// </summary>
    public class ProxyEquipmentSimple : ProxyEquipment {
        /// <summary>
        /// Entry that holds the editable reference text. When it is null, DescriptionReference and
        /// MyShortDescription return null.
        /// </summary>
        public Entry.IEntryString EntDescriptionReference;

        private ProxyEquipmentSimple(Equipments.Equipment equ)
            : base(equ) { }

        public static ProxyEquipmentSimple BindSimpleProxy(Equipments.Equipment equ) {
            // The proxy is returned without any entry set; a caller must assign
            // EntDescriptionReference for a reference to be readable.
            var proxy = new ProxyEquipmentSimple(equ); // link equipment to this proxy (so equipment can refer to this object)
            return proxy;
        }

        /// <summary>
        /// Only for Proxies. If we have EntDescriptionReference then return the value of it.
        /// </summary>
        public override string DescriptionReference() {
            // Returns null rather than an empty string when no entry is bound.
            if(EntDescriptionReference != null)
                return EntDescriptionReference.Value;
            return null;
        }

        /// <summary>
        /// Only for Proxies. If we have EntDescriptionReference then return the value of it.
        /// </summary>
        public override string MyShortDescription() {
            // The short description is the reference itself, so it is null whenever no entry is
            // bound.
            return DescriptionReference();
        }

        /// <summary>
        /// Create a standard "Reference" element for your Equipment. With this element you
        /// can edit your equipment's name. The Equipment will be able to read/write this
        /// value using the DescriptionReference abstraction.
        ///
        /// Proxies need to implement the DescriptionReference in order to use
        /// the possibility to modify the name of a device through this element.
        /// </summary>
        /// <param name="entReference">The entry to store the Reference</param>
        public void AddStandardEquipmentReference(Entry.IEntryString entReference) {
            // Element id 2 is placed on the bound equipment, and the given entry is the store that
            // is read and written.
            var description = new ElementDescription(BindedEqu,
                2,
                CStr.CStrGeneric.Reference,
                CStr.CStrGeneric.Description,
                CStr.CStrGeneric.CustomDescription,
                entReference,
                "A free text zone to write the customer reference of the system");
            // Add the element in the dashboard by default.
            description.InDashboardDefault = true;
        }
    }
}
