/*
 * Descriptive record for a feature: texts, related equipment, element id range, maturity and
 * customer. Its constructor makes the strings empty rather than null and sets maturity to
 * Prototype.
 */
using System;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Feature
{
    public class CompasFeatureInformation
    {
        public EquStdInfo RelatedEquipment { get; set; }

        public string Description;
        public string Documentation;

        public int ElementIdStart { get; set; }

        public int ElementIdRangeSize { get; set; }
        
        public string SpecificInfo;

        public DevMaturity DevMaturity;

        public string SpecificCustomer;

        /// <summary>
        /// RelatedEquipment and the two element id range properties are not set here, so they start
        /// as null and 0.
        /// </summary>
        public CompasFeatureInformation()
        {
            Description = String.Empty;
            Documentation = String.Empty;
            SpecificInfo = String.Empty;
            DevMaturity = DevMaturity.Prototype;
            SpecificCustomer = string.Empty;
        }
    }
}
