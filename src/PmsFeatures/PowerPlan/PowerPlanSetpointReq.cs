/*
 * Holds one power setpoint request: unit identity, kilowatts, optional start and end times.
 */
namespace ZalmeMex.PmsFeatures.PowerPlan
{
    public class PowerPlanSetpointReq
    {
        public string ean;
        public string unitName;
        public int power_kw;
        public string start;
        public string end;
    }
}
