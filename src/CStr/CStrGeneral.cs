/*
 * Holds the general texts that the equipments share, as static readonly StrPtr fields. Each field
 * is built once through StrPtr.New when the type is initialized and is then shared by every
 * reader. None of these texts has a "{0}" slot, so each one is used as written.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// General texts shared by the equipments. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrGeneral
    {
        /// <summary>
        /// Being readonly, none of these fields can be pointed at another StrPtr after
        /// initialization. A new text needs its own field.
        /// </summary>
        public readonly static StrPtr Advanced = StrPtr.New("Advanced");
        public readonly static StrPtr Controller = StrPtr.New("Controller");
        public readonly static StrPtr Description = StrPtr.New("Description");
        public readonly static StrPtr Empty = StrPtr.New("");
        public readonly static StrPtr EventTableLengthByRectifier = StrPtr.New("Event Table Length By Rectifier");
        public readonly static StrPtr Events = StrPtr.New("Events");
        public readonly static StrPtr General = StrPtr.New("General");
        public readonly static StrPtr Generic = StrPtr.New("Generic");
        public readonly static StrPtr HardwareReference = StrPtr.New("Hardware Reference");
        public readonly static StrPtr Locate = StrPtr.New("Locate");
        public readonly static StrPtr ManufacturingDate = StrPtr.New("Manufacturing Date");
        public readonly static StrPtr ProductInfo = StrPtr.New("Product Info");
        public readonly static StrPtr ProductName = StrPtr.New("Product Name");
        public readonly static StrPtr SerialNumber = StrPtr.New("Serial Number");
        public readonly static StrPtr SoftwareReference = StrPtr.New("Software Reference");
        public readonly static StrPtr System = StrPtr.New("System");
        /// <summary>
        /// This is the one text in the class written in lower case.
        /// </summary>
        public readonly static StrPtr Unknown = StrPtr.New("unknown");
        public readonly static StrPtr Version = StrPtr.New("Version");
    }
}
