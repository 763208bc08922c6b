/*
 * Holds two free-text strings, a customer reference and phase information, each behind a plain
 * get/set property with no checks.
 */
namespace ZalmeMex.Features.Inventory
{
    public class ExternalInventoryInfo
    {
        private string customerReference; public string CustomerReference { get { return this.customerReference; } set { this.customerReference = value; } }
        private string phasesInfo; public string PhasesInfo { get { return this.phasesInfo; } set { this.phasesInfo = value; } }
    }
}
