/*
 * Keeps a static registry of suppliers, each with a display name, support address and website,
 * keyed by display name. The static constructor creates the fourteen predefined suppliers, exposes
 * them as public fields and registers each through Add, so the fields and the dictionary refer to
 * the same objects. SupplierList and GetSupplier read the registry, and Add lets other code
 * register further suppliers at run time.
 */
using System.Collections.Generic;

namespace ZalmeMex.Monitoring
{
    public static class CompasSuppliers
    {
        /// <summary>
        /// Immutable after construction: the properties have private setters, and only the
        /// constructor assigns them.
        /// </summary>
        public class Supplier
        {
            public string Name { get; private set; }
            public string SupportMail { get; private set; }
            public string Website { get; private set; }


            /// <summary>
            /// Name doubles as the registry key, so it must be unique among registered suppliers.
            /// </summary>
            public Supplier(string name, string supportMail, string website)
            {
                Name = name;
                SupportMail = supportMail;
                Website = website;
            }
        }

        #region Data
        /// <summary>
        /// Keys are the display names, not the field names. For example, Garlaren is registered
        /// under "Cyrenex".
        /// </summary>
        private static readonly Dictionary<string, CompasSuppliers.Supplier> Dico = new Dictionary<string, Supplier>();
        public static readonly CompasSuppliers.Supplier GarderaPower;
        public static readonly CompasSuppliers.Supplier PrivenexInnovations;
        public static readonly CompasSuppliers.Supplier Dradenia;
        public static readonly CompasSuppliers.Supplier Norsaza;
        public static readonly CompasSuppliers.Supplier GarderaCynotec;
        public static readonly CompasSuppliers.Supplier RenriLin;
        public static readonly CompasSuppliers.Supplier Renneren;
        public static readonly CompasSuppliers.Supplier Etag;
        public static readonly CompasSuppliers.Supplier Garlaren;
        public static readonly CompasSuppliers.Supplier Rensalor;
        public static readonly CompasSuppliers.Supplier Ralbevik;
        public static readonly CompasSuppliers.Supplier GarderaAmerica;
        public static readonly CompasSuppliers.Supplier Telrara;
        public static readonly CompasSuppliers.Supplier BrideLia;

        static CompasSuppliers()
        {
            // Every instance is created before any is registered, and the static constructor
            // finishes before any member of the class can be used, so no public field is ever
            // observed as null.
            GarderaPower = new CompasSuppliers.Supplier("ELROTRO Power", "customer.support@vendor-one.example", "https://www.vendor-one.example");
            PrivenexInnovations = new CompasSuppliers.Supplier("Privenex Innovations", "support@vendor-two.example", "https://www.vendor-two.example");

            // These three entries have an empty support address, so code showing contact details
            // must cope with an empty string.
            Dradenia = new CompasSuppliers.Supplier("Dradenia", "", "https://www.vendor-three.example/");
            Norsaza = new CompasSuppliers.Supplier("Norsaza", "", "https://www.vendor-four.example/");
            GarderaCynotec = new CompasSuppliers.Supplier("ELROTRO Cynotec", "", "https://vendor-five.example/");
            RenriLin = new CompasSuppliers.Supplier("RenriLin & Offshore", "service@vendor-six.example", "https://vendor-six.example");
            Renneren = new CompasSuppliers.Supplier("Renneren Power Solutions", "service@vendor-seven.example", "https://www.vendor-seven.example/");
            Etag = new CompasSuppliers.Supplier("ETAG", "support@vendor-eight.example", "http://www.vendor-eight.example");
            Garlaren = new CompasSuppliers.Supplier("Cyrenex", "support@vendor-nine.example", "https://vendor-nine.example/");
            Rensalor = new CompasSuppliers.Supplier("Rensalor", "service@vendor-ten.example", "https://www.vendor-ten.example/");
            Ralbevik = new CompasSuppliers.Supplier("Ralbevik", "sales@vendor-eleven.example", "http://www.vendor-eleven.example");
            GarderaAmerica = new CompasSuppliers.Supplier("ELROTRO America", "tech.support@vendor-twelve.example", "https://www.vendor-twelve.example");
            Telrara = new CompasSuppliers.Supplier("Telrara", "support@vendor-thirteen.example", "https://www.vendor-thirteen.example/");
            BrideLia = new CompasSuppliers.Supplier("BrideLia", "info@vendor-fourteen.example", "https://www.vendor-fourteen.example/en/");

            // Registration follows the declaration order. A repeated display name would make Add
            // throw, aborting type initialization, and every later use of the class would then
            // fail with TypeInitializationException.
            Add(GarderaPower);
            Add(PrivenexInnovations);
            Add(Dradenia);
            Add(Norsaza);
            Add(GarderaCynotec);
            Add(RenriLin);
            Add(Renneren);
            Add(Etag);
            Add(Garlaren);
            Add(Rensalor);
            Add(Ralbevik);
            Add(GarderaAmerica);
            Add(Telrara);
            Add(BrideLia);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Dictionary.Add throws ArgumentException for a name already present, and a null supplier
        /// fails when its Name is read; no de-duplication is done.
        /// </summary>
        public static void Add(CompasSuppliers.Supplier supplier)
        {
            Dico.Add(supplier.Name,supplier);
        }

        public static List<string> SupplierList
        {
            // Returns a new list on each call, so callers can change it without touching the
            // registry.
            get { return new List<string>(Dico.Keys); }
        }

        /// <summary>
        /// An unknown name falls back to GarderaPower instead of returning null; a null name makes
        /// ContainsKey throw.
        /// </summary>
        public static CompasSuppliers.Supplier GetSupplier(string value)
        {
            if (Dico.ContainsKey(value))
                return Dico[value];

            return GarderaPower;
        }
        #endregion

    }
}
