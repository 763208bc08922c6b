/*
 * Moves values between an equipment's tables and its Modbus data store in both directions.
 * GetDefaultConversion picks the scaling that fits a value of a given unit into a 16-bit register.
 * UpdateModbusDatabase copies alarm states into discrete inputs, the cached current date and time
 * into fixed input registers for sites and DC systems, and element data into input registers
 * addressed by element id, using each element's own conversion. ExecuteModbusCoil works the other
 * way: it consumes set coils and runs the matching controls.
 */
using System;
using ZalmeMex.Monitoring;
using ZalmeMex.Modbus.Data;
using ZalmeMex.Elements;
using ZalmeMex.Features.ModbusAgent;

namespace ZalmeMex.Equipments
{
    public static class EquipmentModbusSlave
    {
        #region static methods =======================================================================
        /// <summary>
        /// Units without a case map to NotSupported, which makes UpdateModbusDatabase skip those
        /// elements.
        /// </summary>
        public static ModbusConversion GetDefaultConversion(ZalmeMex.Elements.SomeEnum.Unit unit)
        {
            switch (unit)
            {
                case ZalmeMex.Elements.SomeEnum.Unit.Volt:
                case ZalmeMex.Elements.SomeEnum.Unit.Ampere:
                case ZalmeMex.Elements.SomeEnum.Unit.DegreeCelcius:
                case ZalmeMex.Elements.SomeEnum.Unit.DegreeKelvin:
                case ZalmeMex.Elements.SomeEnum.Unit.Hertz:
                    return ModbusConversion.MultiplyBy10;     // max 0x7FFF, max to manage =   3276,7 
                case ZalmeMex.Elements.SomeEnum.Unit.Watt:
                case ZalmeMex.Elements.SomeEnum.Unit.VA:
                    return ModbusConversion.DivideBy100;      // max 0x7FFF, max to manage = 327 670 
                case ZalmeMex.Elements.SomeEnum.Unit.Percent:
                    return ModbusConversion.MultiplyBy100;     // max 0x7FFF, max to manage =      327,67 
                case ZalmeMex.Elements.SomeEnum.Unit.AmpereHour:
                case ZalmeMex.Elements.SomeEnum.Unit.hour:
                case ZalmeMex.Elements.SomeEnum.Unit.minute:
                case ZalmeMex.Elements.SomeEnum.Unit.NoneNumber:
                    return ModbusConversion.CastAsShort;      // max 0x7FFF, max to manage =   32767 
                case ZalmeMex.Elements.SomeEnum.Unit.plc:
                    return ModbusConversion.AsPlc;
                default:
                    return ModbusConversion.NotSupported;
            }
        }
        /// <summary>
        /// Appele par les sites ou les dc systemes Pour remplir les tables RO
        /// </summary>
        public static void UpdateModbusDatabase(Equipment equ)
        {
            DataStore ds = equ.ModbusDataStore;
            // Alarms
            for (int i = 0; i < equ.TableAlarm.Count; i++)
            {
                ds.InputDiscretes[(int)equ.TableAlarm[i].Id] = equ.TableAlarm[i].IsOn;
            }
            // Date, if Site or DcSystem
            if (equ is DcSystem || equ is Site)
            {
                #region = If Site or if DcSystem
                // Registers 5 to 10 hold the day, month, year, hour, minute and second of one
                // cached timestamp, so all six fields describe the same instant.
                ds.InputRegisters[5] = (ushort)CompasStaticVars.CachedNow.Day;
                ds.InputRegisters[6] = (ushort)CompasStaticVars.CachedNow.Month;
                ds.InputRegisters[7] = (ushort)CompasStaticVars.CachedNow.Year;
                ds.InputRegisters[8] = (ushort)CompasStaticVars.CachedNow.Hour;
                ds.InputRegisters[9] = (ushort)CompasStaticVars.CachedNow.Minute;
                ds.InputRegisters[10] = (ushort)CompasStaticVars.CachedNow.Second;
                #endregion
            }
            // Data
            ushort uValue;
            float fValue;
            foreach (ElementData ed in equ.TableData)
            {
                // Only ids below 3000 are written; elements with higher ids or NotSupported leave
                // their registers untouched.
                if (ed.Id < 3000 && ed.TheModbusConversion != ModbusConversion.NotSupported)
                {
                    uValue = 0;
                    if (ed.TheModbusConversion == ModbusConversion.AsPlc)
                    {
                        try
                        {
                            // The direct cast unboxes, so it succeeds only when the element
                            // returns a boxed float; any other type throws, the empty catch
                            // swallows the exception, and the register is written as 0.
                            fValue = (float)ed.GetObject();
                            // Values above 32767 are clamped to 0x7FFF here and in CastAsShort,
                            // while the scaled conversions below are cast without clamping.
                            if (fValue > 0x7FFF) fValue = 0x7FFF;
                            uValue = (ushort)fValue;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // Counts come as boxed integers: converted, not cast, so they are written too.
                        fValue = Convert.ToSingle(ed.GetObject(), CompasStaticVars.TheCultureInfo);
                        // Worked examples: 230.5 V with MultiplyBy10 becomes 2305, 45.5 % with
                        // MultiplyBy100 becomes 4550, and 12345 W with DivideBy100 becomes 123
                        // because the cast truncates.
                        switch (ed.TheModbusConversion)
                        {
                            case ModbusConversion.CastAsShort:
                                if (fValue > 0x7FFF) fValue = 0x7FFF;
                                uValue = (ushort)fValue;
                                break;
                            case ModbusConversion.MultiplyBy100:
                                uValue = (ushort)(fValue * 100);
                                break;
                            case ModbusConversion.DivideBy10:
                                uValue = (ushort)(fValue / 10);
                                break;
                            case ModbusConversion.MultiplyBy10:
                                uValue = (ushort)(fValue * 10);
                                break;
                            case ModbusConversion.DivideBy100:
                                uValue = (ushort)(fValue / 100);
                                break;
                            case ModbusConversion.AsEnergized:
                                uValue = (ushort)fValue;
                                break;
                            // A conversion without a case skips the write, so the register keeps
                            // its previous value instead of receiving 0.
                            default:
                                continue;
                        }
                    }
                    // The id is cast to ushort to form the register address, and the earlier check
                    // keeps it below 3000.
                    ds.InputRegisters[(ushort)ed.Id] = uValue;
                }
            }
        }
        /// <summary>
        /// Appele par les sites ou les dc systemes Pour executer les commandes recues par les coils modbus
        /// </summary>
        public static void ExecuteModbusCoil(Equipment equ)
        {
            DataStore ds = equ.ModbusDataStore;
            int idc;
            ElementControl ct2;
            foreach (ElementControl ct in equ.TableControl)
            {
                try
                {
                    idc = (int)ct.Id;
                    // Controls not flagged for Modbus are ignored even if their coil is set, and
                    // that coil is left as it is.
                    if (!ct.AccessibleFromModbus) continue;
                    if (!ds.CoilDiscretes[idc]) continue;
                    // The coil is cleared before execution, so one set coil triggers the command
                    // once; it stays cleared even when the lookup below fails or execution throws.
                    ds.CoilDiscretes[idc] = false;
                    if (!equ.TableControl.Contains((uint)idc))
                    {
                        equ.CompasMonitoringGlobals.Debug.DebugStrings.AddString("Modbus Command NOT Executed : "
                            + idc.ToString(CompasStaticVars.TheCultureInfo) + " : Entry Not Found");
                        continue;
                    }
                    ct2 = equ.TableControl[(uint)idc];
                    // The control runs with the argument "1", gated by the equipment's licence
                    // through ExecuteIfLicenceIsOk.
                    ct2.ExecuteIfLicenceIsOk("1", equ.CompasMonitoringGlobals.MyLicense);
                    // Only ids below 200 are logged as executed; commands with higher ids run
                    // without a log entry.
                    if (idc < 200)
                    {
                        equ.CompasMonitoringGlobals.Debug.DebugStrings.AddString("Modbus Command Executed : "
                            + idc.ToString(CompasStaticVars.TheCultureInfo) + " : " + ct2.NamePtr.Str);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged per control, so a failure on one entry does not stop
                    // the remaining coils from being processed.
                    equ.CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                }
            }
        }
        #endregion static methods
    }
}
