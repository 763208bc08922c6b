/*
 * Holds the shared maturity levels that a feature reports through its Maturity property. Each
 * level is built once by the static constructor from a short code and a display name.
 */
using ZalmeMex.Products;

namespace ZalmeMex.Features.Pms
{
    public static class PmsFeatureMaturity
    {
        /// <summary>
        /// Runs before the first access to any field, so every reader gets the same instance for
        /// each level.
        /// </summary>
        static PmsFeatureMaturity()
        {
            Undefined = new DevMaturity("UNDEFINED", "Undefined");
            Alpha = new DevMaturity("ALPHA", "Alpha");
            Beta = new DevMaturity("BETA", "Beta");
            EarlyAccess = new DevMaturity("EA", "Early Access");
            GeneralAvailability = new DevMaturity("GA", "General Availability");
            SelectiveAvailability = new DevMaturity("SA", "Selective Availability");
            CustomerSpecific = new DevMaturity("CUSTOM", "Customer Specific");
            Legacy = new DevMaturity("LEGACY", "Legacy Support");
        }
        public static DevMaturity Undefined;
        public static DevMaturity Alpha;
        public static DevMaturity Beta;
        public static DevMaturity EarlyAccess;
        public static DevMaturity GeneralAvailability ;
        public static DevMaturity SelectiveAvailability;
        public static DevMaturity CustomerSpecific;
        public static DevMaturity Legacy;
    }
}
