namespace ZalmeMex.Equipments.Parts
{
    /// <summary>
    /// The kinds of parts; the name of each is the tag of the part in devices.xml ("start" is the
    /// shunt).
    /// </summary>
    public enum PartTypeEnum
    {
        start,
        lvd,
        bus,
        battery,
        temperatureSensor
    }
}
