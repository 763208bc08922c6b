/*
 * Provides equipment display names as static read-only StrPtr fields, each built once from a
 * literal when the class's static fields are initialized. StartTag comes from StringMgr.StartTag
 * with "Equipments", while every other field wraps one name through StrPtr.New.
 */
namespace ZalmeMex.CStr;

using ZalmeMex.Features.Strings;

public static class CStrEquipments
{
    /// <summary>
    /// C# runs static field initializers in declaration order, so this call runs before any
    /// StrPtr.New below, and moving it would change that order.
    /// </summary>
    public static readonly StrPtr StartTag = StringMgr.StartTag("Equipments");

    public static readonly StrPtr Site = StrPtr.New("Site");
    public static readonly StrPtr EnergySystem = StrPtr.New("Energy System");
    public static readonly StrPtr DCSystem = StrPtr.New("DC System");
    public static readonly StrPtr Battery = StrPtr.New("Battery");
    public static readonly StrPtr Load = StrPtr.New("Load");
    public static readonly StrPtr Rectifier = StrPtr.New("Rectifier");
    /// <summary>
    /// The singular and plural forms are separate literals, so each has its own field.
    /// </summary>
    public static readonly StrPtr Rectifiers = StrPtr.New("Rectifiers");
    public static readonly StrPtr SensorsAndActuators = StrPtr.New("Sensors And Actuators");
    public static readonly StrPtr DcConverterSystem = StrPtr.New("DC Converter System");
    public static readonly StrPtr Converter = StrPtr.New("Converter");
    public static readonly StrPtr Inverter = StrPtr.New("Inverter");
    public static readonly StrPtr InverterSystem = StrPtr.New("Inverter System");
    public static readonly StrPtr ConverterSystem = StrPtr.New("Converter System");
    public static readonly StrPtr RemoteDcSystem = StrPtr.New("Remote DC System");
    public static readonly StrPtr RemotePowerFeedingSystem = StrPtr.New("Remote Power Feeding System");
    public static readonly StrPtr RemoteSite = StrPtr.New("Remote Site");
    public static readonly StrPtr UpConverterSystem = StrPtr.New("Up Converter System");
    public static readonly StrPtr AirConditioningSystem = StrPtr.New("Air Conditioning System");
    public static readonly StrPtr SolarPowerSystem = StrPtr.New("Solar Power System");
    public static readonly StrPtr WindPowerSystem = StrPtr.New("Wind Power System");
    public static readonly StrPtr FuelCellSystem = StrPtr.New("Fuel Cell System");
    public static readonly StrPtr AcUpsSystem = StrPtr.New("Ac Ups System");
    public static readonly StrPtr DieselBackupGeneratorSystem = StrPtr.New("Diesel Backup Generator System");
    public static readonly StrPtr AcDistributionPowerSystem = StrPtr.New("Ac Distribution Power System");
    public static readonly StrPtr Emulator = StrPtr.New("Emulator");
    public static readonly StrPtr EnergyMeter = StrPtr.New("Energy Meter");
    public static readonly StrPtr Train = StrPtr.New("Train");
    /// <summary>
    /// A new entry added below StartTag keeps StartTag's initializer running first.
    /// </summary>
    public static readonly StrPtr LoggerSystem = StrPtr.New("Logger System");
}
