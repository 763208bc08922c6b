namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// The kind of shelf an up converter system is (the site page shows the CP053 shelf's own schematic).
    /// </summary>
    public enum UpConvShelfType
    {
        Default = 0,
        CP053 = 1
    }
}
