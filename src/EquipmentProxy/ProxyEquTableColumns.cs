namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Config element ids that every equipment proxy gives the same setting, kept apart from the
    /// ids of one equipment kind (such as ProxyDcSystemCordex.DcSystTableColumns). 602 is the id
    /// the CAR and rectifier DC system proxies give the event table length.
    /// </summary>
    public enum ProxyEquTableColumns : uint
    {
        TableEventMaxLengthByRectifier = 602,
    }
}
