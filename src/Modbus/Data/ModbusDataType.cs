namespace ZalmeMex.Modbus.Data
{
    /// <summary>
    /// The four tables of a Modbus data store.
    /// </summary>
    public enum ModbusDataType
    {
        HoldingRegister,
        InputRegister,
        Coil,
        Input
    }
}
