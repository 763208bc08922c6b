namespace ZalmeMex.Equipments
{
    /// <summary>
    /// The first arc, under an equipment's SNMP oid, of each of its values and tables. The order is
    /// the one SNMPGetNextOid walks them in, from "1.0" (the status) on; the equipments below start
    /// at 20 (EquStdInfo.SNMPRelOid). The numbers are those of the MIB (GetMyMib) and of SNMPSet.
    /// </summary>
    public enum TableUniqueId
    {
        EquipementStatus = 1,
        EquipementAlarmSeverityType = 2,
        EquipementAlarmSeverityLevel = 3,
        EquipementTotalAlarmSeverityType = 4,
        EquipementDescriptionTable = 10,
        EquipementAlarmTable = 11,
        EquipementEventTable = 12,
        EquipementDataTable = 13,
        EquipementConfigTable = 15,
        EquipementControlTable = 16
    }
}
