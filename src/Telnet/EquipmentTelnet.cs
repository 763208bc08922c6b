/*
 * Writes an equipment's tables as fixed-width text lines to a telnet connection's writer, with one
 * static method per table: descriptions, alarms, data, configuration, controls and events. Each
 * row pads its id to 4 characters and its other fields to set column widths. PadRight never
 * truncates, so a longer value shifts the later columns to the right. Only the alarm table gets a
 * header row, and only the event table is copied under a lock before it is written.
 */
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Telnet
{
    public static class EquipmentTelnet
    {
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void OutputTableDescription(Equipment equ, TelnetConnection theCon)
        {
            foreach (var desc in equ.TableDescription) {
                // The third column is whatever GetIfLicenceIsOk returns for the licence held in
                // the equipment's monitoring globals.
                theCon.Writer.WriteLine(
                    desc.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) + 
                    desc.Name.PadRight(35) + 
                    desc.GetIfLicenceIsOk(equ.CompasMonitoringGlobals.MyLicense).PadRight(35)
                    );
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void OutputTableAlarm(Equipment equ, TelnetConnection theCon)
        {
            // 'Severity' (8 characters) and 'Is Active' (9 characters) are wider than their 7 and
            // 5 columns, so they are written with no padding and the header overruns the rows.
            theCon.Writer.WriteLine(
                "id".PadRight(4) + 
                "Alarm Name".PadRight(35) + 
                "Severity".PadRight(7) + 
                "Is Active".PadRight(5)
                );
            foreach (var alarm in equ.TableAlarm) {
                // IsOn is formatted with the shared culture as True or False, and padding to 5
                // gives True one trailing space while False gets none.
                theCon.Writer.WriteLine(
                    alarm.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) + 
                    alarm.Name.PadRight(35) + 
                    alarm.SeverityType.ToString().PadRight(7) + 
                    alarm.IsOn.ToString(CompasStaticVars.TheCultureInfo).PadRight(5)
                    );
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void OutputTableData(Equipment equ, TelnetConnection theCon)
        {
            // Data rows use a 40-wide name column and a 10-wide licence column, so they do not
            // line up with description rows, which use 35 and 35.
            foreach (var data in equ.TableData) {
                theCon.Writer.WriteLine(
                    data.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) + 
                    data.Name.PadRight(40) +
                    data.GetIfLicenceIsOk(equ.CompasMonitoringGlobals.MyLicense).PadRight(10)
                    );
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void OutputTableConfiguration(Equipment equ, TelnetConnection theCon)
        {
            foreach (var config in equ.TableConfig) {
                theCon.Writer.WriteLine(
                    config.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) + 
                    config.Name.PadRight(40) +
                    config.Get().PadRight(35)
                    );
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void OutputTableControl(Equipment equ, TelnetConnection theCon)
        {
            foreach (var control in equ.TableControl) {
                // A null from control.Get() becomes an empty string, so the row still gets a
                // padded blank cell instead of failing on PadRight.
                theCon.Writer.WriteLine(
                    control.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) + 
                    control.Name.PadRight(40) +
                    (control.Get() ?? "").PadRight(35)
                    );
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void OutputTableEvent(Equipment equ, TelnetConnection theCon)
        {
            // The "s" format gives a sortable time such as 2000-01-01T00:00:00, 19 characters,
            // wider than the 15-character column, so the severity text follows it with no space.
            // The copy is taken under the table's lock (AddEvent's), so an event added meanwhile is not in this dump.
            ElementEvent[] events;
            lock (equ.TableEvent) {
                events = equ.TableEvent.ItemsCopyCached;
            }
            // The loop runs over the copy outside the lock, so slow writes to the connection do
            // not keep the event table locked.
            foreach (var ev in events) {
                // The severity text comes from SomeEnum.SeverityTypeToString and is padded to 10
                // before the event name.
                theCon.Writer.WriteLine(
                    ev.Time.ToString("s", CompasStaticVars.TheCultureInfo).PadRight(15) + 
                    SomeEnum.SeverityTypeToString(ev.TheEventSeverityType).PadRight(10) +
                    ev.Name.PadRight(45)
                    );
            }
        }

    }
}
