/*
 * Builds one release history by registering, at construction, an ordered run of Release,
 * NewFeature, Improvement and BugFix calls on the inherited Changelog, and merges it with a second
 * history when all changes are requested. The static factory and the public constructor both lead
 * to InitWithNgHistory, so every instance carries the full list. GetAllChanges copies the
 * inherited Changes into a fresh list, then passes that list and the date of Versions[0] to a
 * newly built ChangelogCf through AddChanges, so whatever that call does touches only the copy.
 * Nothing in this class sorts the entries; they follow the order of the calls.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.ChangeLog
{
    /// <summary>
    /// Declares no fields of its own; the history it builds is held by the base class, and its only
    /// override is GetAllChanges.
    /// </summary>
    public class ChangelogNg : Changelog
    {
        #region Static Interface

        /// <summary>
        /// Returns a new instance typed as the base Changelog, so each call re-runs the whole
        /// history registration below; callers never get a shared or cached instance from it.
        /// </summary>
        public static Changelog GetChangelogNg()
        {
            return new ChangelogNg();
        }

        #endregion
        #region Constructors
        /// <summary>
        /// The base constructor runs before this body, so the history is registered on an already
        /// constructed base, and the instance is complete as soon as construction returns.
        /// </summary>
        public ChangelogNg()
        {
            InitWithNgHistory();
        }
        #endregion

        #region Public Interface

        /// <summary>
        /// Builds the merged list without touching the inherited Changes: the copy is what the
        /// second history works on, and a new ChangelogCf is built on each call, so repeated calls
        /// do not carry over entries from earlier calls.
        /// </summary>
        protected override List<Change> GetAllChanges() {
            // The List copy constructor copies the element references, so adding to or removing
            // from collChanges leaves Changes as it was, while the Change objects themselves are
            // shared.
            List<Change> collChanges = new List<Change>(Changes);

            // Needs Versions to hold at least one entry, since index 0 is read without a check;
            // its Date is the only information passed besides the list, and the effect on the list
            // is decided inside ChangelogCf.
            new ChangelogCf().AddChanges(collChanges, Versions[0].Date);

            return collChanges;
        }
        #endregion

        #region Protected/Private Implementation
        /// <summary>
        /// Registers the history as a straight sequence of calls, each Release following the
        /// entries listed since the previous Release, and that sequence is what the base class
        /// receives; moving a line moves its entry relative to the Release calls.
        /// </summary>
        private void InitWithNgHistory()
        {
            // Release takes a first label, a version string and a date; the first label is left
            // empty in many calls, and these two opening calls share one date.
            Release("", "4.0.12.3", new DateTime(2021, 6, 16));
            Release("", "4.0.13.3", new DateTime(2021, 6, 16));
            Release("", "4.0.18.3", new DateTime(2021, 9, 8));
            Release("", "4.1.0.3", new DateTime(2021, 9, 21));
            // First call with a non-empty first label, which here carries a parenthesised suffix;
            // later calls put such a suffix in the version string instead, and neither string is
            // parsed in this class.
            Release("SOFT 000167 02 (OS 2.0.1)", "4.1.1.3", new DateTime(2021, 9, 22));
            Release("", "4.2.0.3", new DateTime(2021, 11, 9));
            Release("SOFT 000167 04 (OS 2.1.2)", "4.2.1.3", new DateTime(2021, 11, 18));
            Release("SOFT 000167 05 (OS 2.2.0)", "4.2.2.3", new DateTime(2021, 12, 7));
            Release("", "4.2.3.3", new DateTime(2022, 1, 18));
            // This entry's date is later than that of the Release call after it, so call order and
            // date order disagree here; anything that orders entries by date rather than by
            // position will place it differently.
            NewFeature("Add site DA34 with memory health information (If NAND flash)", new DateTime(2022, 5, 4));
            Release("", "4.2.6.3 (OS 2.3.0)", new DateTime(2022, 5, 2));
            Improvement("Various security improvements following cyber-security audit", new DateTime(2022, 5, 13));
            Release("", "4.2.7.3", new DateTime(2022, 5, 18));
            Release("", "4.2.8.3", new DateTime(2022, 5, 23));
            NewFeature("Add journalctl.txt in diagnostics.zip", new DateTime(2022, 5, 24));
            Improvement("Improvement of connected assets (energy meters)", new DateTime(2022, 5, 28));
            Release("", "4.2.9.3", new DateTime(2022, 5, 30));
            NewFeature("Initial support of energy meter Socomec DIRIS D50", new DateTime(2022, 6, 1));
            Release("", "4.2.10.3", new DateTime(2022, 6, 7));
            Improvement("Improved support of Sunspec battery protocol", new DateTime(2022, 6, 10));
            NewFeature("Initial support of Energy Meter Schneider PM5500", new DateTime(2022, 7, 29));
            NewFeature("Initial support of Sungrow Logger 1000", new DateTime(2022, 7, 29));
            // First entry without a date argument, so the base must offer an overload or an
            // optional parameter for it; the date such entries end up with is decided there, not
            // here.
            Improvement("Various improvements in Sunspec support (Removal, Timeout)");            
            Release("", "4.2.11.3", new DateTime(2022, 8, 16));
            NewFeature("Add CPU Temperature in site Data if available", new DateTime(2022, 11, 14));
            NewFeature("Add CPU Frequency in site Data if available", new DateTime(2022, 11, 14));
            // First BugFix call; it takes the same text-plus-date form as NewFeature and
            // Improvement.
            BugFix("IOT Link - Improved MQTT Ping to fix rare condition of disconnected state not being detected", new DateTime(2022, 11, 20));
            NewFeature("Support for operating system Raspberry Pi 3/4", new DateTime(2023, 1, 15));
            NewFeature("Initial support of Shelly devices", new DateTime(2023, 2, 7));
            Improvement("Reworked internal network configuration for UCC/Raspberry OS >= 2.4", new DateTime(2023, 2, 28));
            NewFeature("Support of ADAM-4024 sensors and actuators for 4x 4-20mA/10V outputs", new DateTime(2023, 3, 20));
            NewFeature("Add possibility to enable serial debug console over usb", new DateTime(2023, 4, 12));
            NewFeature("Allow configuration of compas_user password for SFTP access", new DateTime(2023, 4, 12));
            // Dated earlier than several entries listed above it, another place where position and
            // date differ.
            Improvement("Improved firewall rules", new DateTime(2023, 2, 24));
            NewFeature("Support of Mobile USB Modem (4G), if hardware platform supports it (UCC/Raspberry)", new DateTime(2023, 3, 27));
            NewFeature("Support of internet connection fallback (Wan Manager), with priority, if OS supports it (UCC/Raspberry)", new DateTime(2023, 3, 29));
            NewFeature("Initial support of Energy Meter Eastron SDM630MXX", new DateTime(2023, 4, 2));
            Improvement("Support of VE.Direct HEX protocol with Victron, allowing future inverter control", new DateTime(2023, 4, 4));
            NewFeature("Support for setting root password if required and with mutual agreement", new DateTime(2023, 4, 15));
            NewFeature("Support for setting root ssh key if required and with mutual agreement", new DateTime(2023, 4, 15));
            Improvement("Increased max http upload size to 500Mb on Raspberry Version");
            Release("", "4.2.17.3 (OS 2.4.0)", new DateTime(2023, 4, 18));
            // From here on no NewFeature, Improvement or BugFix call passes a date, so their
            // placement relative to the Release calls is carried only by call order.
            NewFeature("Support of connected assets with T4S/T2S ethernet connected inverter systems");
            Release("SOFT 000167 08", "4.2.18.3 (OS 2.4.2)", new DateTime(2023, 4, 26));
            Improvement("Wan Mgr - Force IOT MQTT disconnect/reconnect when primary route is changing.");
            NewFeature("PMS Power Planning - support control/feedback as Modbus Slave (interface with PLC)");
            Improvement("Improved smart battery measurement validation");
            Improvement("Improved aggregation of smart assets");
            Improvement("Improved MCUX48 support");
            NewFeature("Initial support of battery symetry ADIO module");
            NewFeature("ATLAS - Add detailled dc bus info about positive and negative branch voltage/currrent");
            Release("", "4.2.19.3", new DateTime(2023, 6, 4));
            Improvement("VPN Mgr - Add control CT800 to apply OpenVPN configuration, without the need to reboot");
            Improvement("Various improvement in OpenVpn Support");
            Improvement("WAN Mgr - Do not generate alarm if only one interface is defined");
            BugFix("Fix application crash when timezone UTC offset is negative, like in America");
            Improvement("Improved Modem Manager support");
            Improvement("Add unit support for Descriptions created with python scripting");
            BugFix("Prevent Radius to accept auth on invalid server");
            Release("SOFT 000167 09", "4.2.20.3 (OS 2.5.1)", new DateTime(2023, 8, 23));
            Improvement("Improved support of Energy Meter Eastron SDM630");
            NewFeature("Initial support of Energis Cloud Platform for Energy Metering");
            Improvement("Improved Modem/Wan Manager support");
            Improvement("Improved Sunspec Solar support for Solaredge");
            Improvement("Improved Octave Lithium Battery Support");
            NewFeature("New generic command WEB_INIT allows to autosetup a system from a json file");
            NewFeature("Add DA802/DA8212 with ip address of the OpenVpn Connection");
            Release("SOFT 000167 10", "4.2.21.3 (OS 2.6.0)", new DateTime(2023, 10, 4));
            NewFeature("Improved support of Energis Cloud Platform for Energy Metering");
            Release("SOFT 000167 11", "4.2.23.3 (OS 2.6.2)", new DateTime(2023, 10, 8));
            NewFeature("Initial support of Drago Modules DMB_96400 and DMB_96700 over Modbus RTU");
            Improvement("Python Scripting - Add support for writing NaN in float with API");
            NewFeature("Initial support of energy meter Legrand EDMX3");
            Release("SOFT 000167 12", "4.2.24.3 (OS 2.7.1)", new DateTime(2024, 1, 29));
            NewFeature("Python scripting - Support for alarm creation with severity_type and severity_level");
            NewFeature("Initial support of Energy Meter HomeWizard P1 (HOMEWIZARD_P1)");
            NewFeature("Support for more Drago Modules (DMB_96500) and improvements");
            BugFix("Fixed bad response of license cleanup api (in production)");
            Improvement("Improved reverse proxy");
            Improvement("ADIO10 - Support for renaming of DI an DO");
            NewFeature("Initial support of some Enless Lora devices");
            Improvement("Python scripting - Add support for severity_type and severity_level in alarm creation");
            Release("SOFT 000167 13", "4.2.25.3 (OS 2.7.2)", new DateTime(2024, 4, 15));
            NewFeature("Support of Ethernet Modbus Gateway with multiple Modbus Serial Device");
            NewFeature("Energy Meter - Intial support of Schrack Diz");
            NewFeature("Lihtium Battery - Intial support of Bentronics BMS (J1939 CAN)");
            Improvement("Energy Meter - Schneider - Extend support of PMxxxx");
            NewFeature("Initial support of Serel PLC");
            NewFeature("Beta support of Enless Lora devices");
            Improvement("Sunspec - Improved solar device support");
            NewFeature("Initial support of SP151-Shunt measurement version");
            NewFeature("Initial support of Zebra Fx9600 RFID tag reader");
            Improvement("Improved T2S Ethernet support (fixed startup race conditions)");
            Improvement("Improved Drago devices support");
            Release("SOFT 000167 14", "4.2.26.3", new DateTime(2024, 7, 31));
            Improvement("Improved Solar Sunspec support");
            NewFeature("Improved support of Bentronics batteries");
            NewFeature("Initial support of shunt measurement ADIO");
            Release("SOFT 000167 15", "4.2.27.3", new DateTime(2024, 11, 25));

            // The blank lines from here on separate the groups visually only; they change nothing
            // in what is registered.
            NewFeature("Swagger UI is available on /swagger to test HTTP OpenAPI interface - Link accessible from Files");
            NewFeature("Initial support of HVITC and CVCM Track Circuits ADIO");
            Improvement("Improved Solar Sunspec support");
            Release("SOFT 000167 16", "4.2.28.3", new DateTime(2024, 12, 12));

            NewFeature("Release for ADIO Shunt Measurement");
            NewFeature("Initial support for ADIO CVCM/HVITC/PM");
            NewFeature("Initial support for Phoenix Charx");
            Improvement("Allow debug log to have up to 50.000 lines");
            Release("SOFT 000167 17", "4.2.29.3 (OS 2.9.1)", new DateTime(2025, 2, 21));

            BugFix("Various fix for ADIO Shunt Measurement");
            // This Release and the next share one date, so date alone does not tell their order;
            // only call order does.
            Release("", "4.2.30.3", new DateTime(2025, 3, 17));

            NewFeature("First official release for UCC Railway, Shunt Measurement project");
            Release("", "4.2.31.3", new DateTime(2025, 3, 17));

            NewFeature("Initial version of EVSE_Mgr_1 extension to regulate the power of groups of EVSE. Contact us if interested.");
            NewFeature("Initial support of Evonates ENOGEN22 EVSE");
            NewFeature("Support for specific raw logs with large size (up to 1000000 for can messages for example), with compression of the http response");
            NewFeature("Support for Rayleigh Ri F300 Energy Meter");
            NewFeature("Support for Legrand Easy Connect Energy Meter");
            NewFeature("Support for Phoenix MA371 Energy Meter");
            Improvement("Improved support of HVITC, CVCM Track Circuits and Point Machine ADIO");
            NewFeature("Python scripting - Possibility to use control elements without generating events. Useful when creating regulation with setpoints usage");
            NewFeature("Support for very large raw log, with http response using gzip or deflate compression. (tested with 500k lines, about 90Mb text file)");
            NewFeature("Add possibility to archive data records on alarm set");
            Improvement("Improved drago DMB96700 support");
            Improvement("Internal improvement of dynamic features");
            Improvement("Ethernet UCC - Fixed possible issue on some OS version when switching from dchp to fixed ip (had to apply twice or reboot)");
            // Last call of the history; the blank-line group above ends with it, and an entry
            // added after this line would follow every Release in call order.
            Release("SOFT 000167 18", "4.2.32.3 (OS 5.0.1)", new DateTime(2025, 7, 9));

        }
        #endregion
    }
}
