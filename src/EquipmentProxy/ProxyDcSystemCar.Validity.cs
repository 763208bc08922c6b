namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// The data of the DC system come from its MCU master: they are valid while an MCU master
        /// is linked and answers on the CAN bus (DcSystem.EquipmentIsValid follows this).
        /// </summary>
        public bool EquipmentIsValid
        {
            get { return MyNodeMcuMaster != null && MyNodeMcuMaster.IsAvailable; }
        }
    }
}
