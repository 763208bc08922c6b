/*
 * Builds the product's release history as an in-memory list of Change entries and renders it to
 * HTML with the newest release first. Constructing Changes runs InitializeChangeLog, which creates
 * a fresh list and then walks the releases from oldest to newest. Each VersionInfo is assigned to
 * the local v, and every following new Change call receives the list, that release and a
 * ChangeType until v is reassigned. AppendChangesHtml builds a new Changes, copies its list,
 * reverses the copy and hands it with the caller's StringBuilder to Changelog.AppendChangesHtml.
 * Display order comes only from that reversal, so the position of a block in InitializeChangeLog
 * decides where its rows appear.
 */
using System;
using System.Text;
namespace ZalmeMex.ChangeLog
{
	/// <summary>
	/// Allow to describe the changes from one build to another.
	/// 
	/// TO ADD SOME CHANGES, SEE THE CLASS : Changes.cs
	/// </summary>
	public class Changes
	{
		/// <summary>
		/// Filled in registration order: oldest release first and, within a release, in the order
		/// its Change calls appear. It is an instance field, so changing it on one object has no
		/// effect on AppendChangesHtml, which builds its own instance on every call.
		/// </summary>
		public System.Collections.Generic.List<Change> ListOfChanges;

		#region constructor
		/// <summary>
		/// Default constructor
		/// </summary>
		public Changes()
		{
			// Every instance rebuilds the whole history from scratch, so two Changes objects never
			// share a list, and each construction pays the cost of every registered entry.
			InitializeChangeLog();
		}
		#endregion

		/// <summary>
		/// Writes the change log as an HTML table, newest release first, one row per change.
		/// </summary>
		public static void AppendChangesHtml(StringBuilder html)
		{
			// A new instance is built on each call rather than cached. The output therefore always
			// reflects the entries written in InitializeChangeLog, and no state is kept between
			// calls.
			var changes = new Changes();
			// List.Reverse works in place, so the entries are copied first. The instance's
			// ListOfChanges keeps its oldest-first order and only the copy is flipped.
			var newestFirst = new System.Collections.Generic.List<Change>(changes.ListOfChanges);
			newestFirst.Reverse();
			// The caller's StringBuilder and the reversed copy are passed on. The markup for each
			// row is produced by Changelog.AppendChangesHtml, so this method controls only which
			// entries are passed and in what order.
			Changelog.AppendChangesHtml(html, newestFirst);
		}
		
		#region Initial
		/// <summary>
		/// This function populate the change log list.
		/// 
		/// In the VersionInfo, the comment parameter should only be used for different release of the same
		/// software. (Example : LordaDor Release, or Stable version on production site, etc)
		///
		///  </summary>
		private void InitializeChangeLog()
		{
			// Holds the release currently being filled. Each assignment starts a new release
			// block, and every Change created afterwards is tied to that VersionInfo until the
			// next assignment. An entry placed after the wrong assignment therefore belongs to the
			// wrong release, and nothing reports it.
			VersionInfo v;
			
			// A new list is created on every call, so running initialization again replaces the
			// previous history instead of appending duplicates. It must be assigned before the
			// first Change call, since each of those calls receives this list.
			ListOfChanges = new System.Collections.Generic.List<Change>();
			
			// The first release registered, so it renders last after reversal. The three arguments
			// are a text value, the version string and a DateTime. Nothing in this method
			// validates, parses or compares them.
			v = new VersionInfo("SOFT 000031 01","0.1.0.1",new DateTime(2007,6,1));
			// The result of new is discarded and the list is handed to the constructor, so any
			// entry this line adds to ListOfChanges is added by that constructor.
			new Change(ListOfChanges, v, ChangeType.NewFeature, "First official version");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of MCU0948");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of CAR0948TN");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of SAM0948");
			
						
			// An empty first argument is passed here while other releases pass text. Both forms go
			// to VersionInfo unchanged, and this method treats them alike.
			v = new VersionInfo("","0.1.0.2",new DateTime(2007,11,1));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of MCU1848");
			// The typographic quotation marks are plain characters inside a C# string and need no
			// escaping. How they appear in HTML depends on the rendering helper.
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added alarm “Missing Rectifiers” at DC system level");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added configuration parameter “Minimal number of rectifier” at DC system level");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Configuration of the SAM0948 was not kept after system reboot");

            
            v = new VersionInfo("SOFT 000031 06", "0.1.0.8", new DateTime(2008, 1, 6));
			new Change(ListOfChanges, v, ChangeType.Improvement, "The default value of the minimal number of rectifier is 0, to avoid alarm by default.");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of 3U rack with up to 8 CAR0948TN.");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Improvement of the logic of the site access control with SAM0948. Any digital input can be associated with a door.");
			new Change(ListOfChanges, v, ChangeType.BugFix, "DC system alarm relay configuration was not saved if configured on ‘0’.");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Problem with reload of customized alarm related to the digital inputs of the dc system.");


			// Four entries, three NewFeature then one BugFix. After reversal, the BugFix row for
			// this release is shown before its three features.
			v = new VersionInfo("SOFT 000031 09","0.1.0.12",new DateTime(2008,2,14));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of multi-language web interface");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of 2x6x1800W  DC systems (with 2 MCU1848)");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "PLC module added (customization of data and alarm)");
			new Change(ListOfChanges, v, ChangeType.BugFix, "The severy_type attribute in the XML syntax was not correctly encoded");

			
			// System.DateTime and DateTime name the same type because of the using System
			// directive, so the mixed spellings in this method make no difference to the values.
			v = new VersionInfo("SOFT 000031 10","0.1.0.14",new System.DateTime(2008,5,28));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Web interface compatible with older browser (Internet Explorer 6)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Web page generation 4x faster");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Time Zone support");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Daylight Saving Time");
			new Change(ListOfChanges, v, ChangeType.BugFix, "The system time could be badly loaded during booting");
			new Change(ListOfChanges, v, ChangeType.BugFix, "XML event posting locked when server answers badly");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Possible web server crash if socket not correctly closed");

			// Eight entries, four Improvement followed by four BugFix, all sharing the single
			// VersionInfo object held in v.
			v = new VersionInfo("","0.1.0.16",new DateTime(2008,7,1));
			// The ChangeType comes only from the enum argument, not from the wording of the text.
			// This entry describes an option but is filed as Improvement.
			new Change(ListOfChanges, v, ChangeType.Improvement, "New Modbus license option");
			new Change(ListOfChanges, v, ChangeType.Improvement, "MCU30110 support ");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Comp@s Display Module Support (CDM)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "CSV Log file of battery tests can be downloaded from web interface");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Firmware boot loading may fail under some circumstances");
			new Change(ListOfChanges, v, ChangeType.BugFix, "The web server function ‘processXML.cgi’ processed only site level configuration");
			new Change(ListOfChanges, v, ChangeType.BugFix, "On system reboot, for alarm related events, the datetime is not parsed correctly");
			new Change(ListOfChanges, v, ChangeType.BugFix, "On system reboot, the set delay of the alarms was replaced by the clear delay.");
			
			v = new VersionInfo("","0.1.0.18",new DateTime(2008,8,1));
			new Change(ListOfChanges, v, ChangeType.Improvement, "New configuration parameter: XML Event Posting To Secondary Only If Primary Failure (Set to True by default). This allows sending XML events to the redundant server only if the first fails.");
			// The backslash-escaped quotes keep the XML example inside one C# string literal.
			// Without them the literal would end at the first attribute value and the file would
			// not compile. The stored text contains plain quote characters.
			new Change(ListOfChanges, v, ChangeType.Improvement, "New configuration parameter:  XML Heartbeat Time (minute): Define the time in minutes between two heartbeats. It is now possible to request the monitoring to send heartbeat in order to check the communication availability. This XML heartbeat looks like: <site id=\"1\" status=\"alarms\" severity_type=\"major\" severity_level=\"6\" /> Note that the same behavior with primary/secondary server is used.");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Modbus compatibility improvements");
			new Change(ListOfChanges, v, ChangeType.Improvement, "No current limitation by default (1000A by default, must be set correctly).");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Functional battery test is configured (1000A as discharge current, 0% of discharge capacity, duration of 10 minutes). --> Must me correctly configured with the battery parameters for reliable battery test. ");
			new Change(ListOfChanges, v, ChangeType.Improvement, "PLC license is now included in the Asset license.");
			
			// Three entries, two Improvement and one BugFix. The BugFix is registered last and so
			// appears first for this release once reversed.
			v = new VersionInfo("SOFT 000031 11","0.1.0.20",new DateTime(2008,9,1));
			new Change(ListOfChanges, v, ChangeType.Improvement, "With the Modbus interface, the currents are now given in 0.1A as unit.");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Support of XXXXconfigurationYYYY.xml files in Factory folder. This allows naming easily the configuration files.");
			new Change(ListOfChanges, v, ChangeType.BugFix, "With a very low probability, the application could crash during startup. (It restarted correctly after 5 minutes thanks to the watchdog).");
			
			v = new VersionInfo("SOFT 000031 12","0.1.0.22",new DateTime(2008,10,1));
			// Entry text is free-form and stored exactly as written. Nothing compares what a text
			// says with the VersionInfo it is filed under.
			new Change(ListOfChanges, v, ChangeType.Improvement, "(Updated OS drivers on 25 March 2009, because of new booloader on Comp@s card.)");
			new Change(ListOfChanges, v, ChangeType.BugFix, "DC System Refresh Task buggy if only one rectifier in current limitation --> nothing was refreshed");
			
			v = new VersionInfo("", "0.1.0.24", new DateTime(2009,3,27));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added support of MCU3048M6");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Optimization of the CAN driver");

			// Six entries, five Improvement and one BugFix. The BugFix, registered last, appears
			// first among this release's rows after reversal.
			v = new VersionInfo("", "0.1.0.26", new DateTime(2009, 6, 16));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added support for SNMP V3, with updated libraries");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added support of remote power feeding systems");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Compilation in VS2008");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Web page layout changed from Solmelia to Daltalia E&I");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Updated version of operation system, with latest windows update and latest drivers. (in production with SOFT 000031 12)");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Bug in the data record queue for last days and last hours records.");
			
			v = new VersionInfo("SOFT 000031 13", "0.1.0.28", new DateTime(2009, 10, 19));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Data records are now stored in XML, and are auto-saved");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Data records are reloaded on startup");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Optimization of the XML file generation");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Support of compressed XML file in ZIP (xml.zip)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Full support of SNMP V3 traps");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added support of energy consumption measurement at the energy system level (pulse counter)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added cold start type event (to be able to rediscover the site in XML after power outage – according to ES 202 336 standard change request)");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Modification of one registry parameter, to disable the “auto sense mode” of Ethernet, which was disabling the Ethernet when connected to a hub.");
			
			// This release uses the same DateTime as the previous one. Equal dates are accepted,
			// and the two stay separate releases because a new VersionInfo object is assigned to
			// v.
			v = new VersionInfo("", "0.1.0.30", new System.DateTime(2009,10,19));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of MCU0548");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Changed remote system type name (3x120w, etc)");

			v = new VersionInfo("", "0.1.0.32", new System.DateTime(2009,11,19));
			// A release may hold a single entry. This one and the next few each get their own
			// VersionInfo object, so their entries are not merged with neighbouring releases.
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of large system with CAN regulation (up to 90x2600W rectifiers)");
			
			v = new VersionInfo("", "0.1.0.34", new System.DateTime(2009,11,24));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Increased reliability of the CAN bootloader reset algorithm");

			v = new VersionInfo("", "0.1.0.38", new System.DateTime(2010, 1, 19));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Review of the logic for ac fail conditions ");
			
			// Three entries, one of each type used in this method: NewFeature, Improvement, then
			// BugFix. Reversed, they render BugFix, Improvement, NewFeature.
			v = new VersionInfo("SOFT 000031 14", "0.1.0.40", new System.DateTime(2010, 1, 21));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Minor support of GARDERA inverters");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Change of OS, minor security updates (BSP 0.5)");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Correction of Ethernet bug with HUB (drivers was switching of the Ethernet devices if disconnected from hub)");

			v = new VersionInfo("", "0.1.0.42", new System.DateTime(2010, 4, 20));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Improved support of GARDERA inverters");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Bug correction of removed rectifiers if not declared in large systems");
			
			v = new VersionInfo("", "0.1.0.44", new System.DateTime(2010, 6, 3));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added concept of dc system and rectifier models (for smart functions)");
			
			v = new VersionInfo("", "0.1.0.46", new System.DateTime(2010, 6, 29));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Support of 3 dc-system over Modbus interface");
            
            v = new VersionInfo("", "0.1.0.48", new System.DateTime(2010, 10, 18));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial support of 300W rack family");

			v = new VersionInfo("SOFT 000031 16", "0.1.0.50", new System.DateTime(2010, 10, 29));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Improved support of 300W rack family");

			v = new VersionInfo("", "0.1.0.52", new DateTime(2011, 1, 6));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial support of RS485 Modbus Master");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added entry 151 in Modbus");
			
			v = new VersionInfo("", "0.1.0.54", new DateTime(2011, 2, 21));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial support of Brightline rectifiers");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "CANOpen LSS master implementation");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added PLC functions to get site level info");
			
			v = new VersionInfo("", "0.1.0.56", new DateTime(2011, 3, 9));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of additional extensions for LordaDor Project (sensors and actuators)");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of PM9C energy counter over RS485");
			
			v = new VersionInfo("", "0.1.0.58", new DateTime(2011, 4, 5));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Rewrite of the Modbus RTU Master driver to solve random crash after a few days (windows serial driver bug)");
			
			// The leading zeros in 04 and 06 are decimal integer literals in C#, which has no
			// octal literal form, so they equal 4 and 6.
			v = new VersionInfo("", "0.1.0.60", new DateTime(2011, 04, 06));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Added configuration parameters to force the Ethernet mode (10-100Mb – Half-full duplex. (Require OS 3.5 at least)"); 
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial support of snmp get bulk");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Improved support of default snmp oid (1.3.6.1.2.1.1.4,5,6,9.1.3"); 
			
			v = new VersionInfo("", "0.1.0.62", new DateTime(2011, 04, 10));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Support of snmp get bulk"); 
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added possibilities to rename all the variable names. Change the name in the xml configuration file and the related id will be updated on start.  (for description, data, alarm, config and control)");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Snmp walk was buggy with some PLC data configurations");
			
			v = new VersionInfo("", "0.1.0.64", new DateTime(2011, 04, 16));
            new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of remote upgrade of the operating system and boot loader. (very advanced, necessary only for specific new functionalities)");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "Added data at site level:  ‘CPU Percentage Usage’ and ‘Free Flash Memory Space’, with associated records. ");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "Added description at site level : Operating System Revision");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "Support for the http post of files");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "New web page accessible from “Advanced” : manage_files.html");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "The exe file are analysed to retrieve the software revision");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "The zip files are analysed to discover the compressed file. (Only one file by zip is allowed to avoid unmanageable folder structure)");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "Added advanced functions in site/control: (used by the manage files web-page) (Flash Binary, Download File From Url, Delete User Uploaded File, Move User Uploaded File");

			// This release and the next share one DateTime. They are still separate blocks, each
			// with its own VersionInfo.
			v = new VersionInfo("", "0.1.0.66", new DateTime(2011, 04, 20));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Added zip extraction functions : Extract Zip File in user-upload");
            
            new Change(ListOfChanges, v, ChangeType.BugFix, "Records of the energy system pulse counter were loaded twice with a PM9C device");
            
            v = new VersionInfo("", "0.1.0.68", new DateTime(2011, 04, 20));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Hardware watchdog – forgot to uncomment after test. ");

			v = new VersionInfo("", "0.1.0.70", new DateTime(2011, 05, 10));
			// Comment is set before any Change is created for this release, so whatever a Change
			// reads from v during construction already includes it. Only two blocks in this method
			// assign Comment; all others leave it unset.
			v.Comment = "Release for LordaDor";
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Possibilities to auto save records in xml, download files from web interface, and delete files.");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Possibilities to rename descriptions, alarms, data, configuration and control elements with the configuration.xml file");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial support of independent LVD");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial support of predefined configurations");
						
			v = new VersionInfo("", "0.1.0.72", new DateTime(2011, 05, 20));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Added hidden function to clear registry (may be required after OS update)");

			v = new VersionInfo("", "0.1.0.74", new DateTime(2011, 05, 24));
			// Four entries, three Improvement then one BugFix. After reversal the BugFix row leads
			// this release.
			new Change(ListOfChanges, v, ChangeType.Improvement, "New CAN driver – reduced CPU usage by up to 30%. ");
			new Change(ListOfChanges, v, ChangeType.Improvement, "New operating system – BSP 3.9");
			new Change(ListOfChanges, v, ChangeType.Improvement, "New production tool – display instructions also in English");
			new Change(ListOfChanges, v, ChangeType.BugFix, "BSP 3.9 new Ethernet driver is now synchronous to solve problems when communication is very high – Microsoft bug (Mobdus fast request in loop for instance)");
			
			// This and the next release pass the same first argument but are distinct VersionInfo
			// objects with different version strings. Nothing in this method merges or checks
			// releases that share a first argument.
			v = new VersionInfo("SOFT 00031 17", "0.1.0.76", new DateTime(2011, 05, 27));
			// As in the earlier release that sets a comment, the assignment comes before this
			// block's Change calls, so it is in place when they receive v.
			v.Comment = "Stable version for production release";
			new Change(ListOfChanges, v, ChangeType.Improvement, "RS485 communications was corrupted when interrupted by another task with higher priority. ");
			
			v = new VersionInfo("SOFT 00031 17", "0.1.0.78", new DateTime(2011, 05, 30));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Added support of PLC functions for es1 device.");

			v = new VersionInfo("", "0.1.0.80", new DateTime(2011, 06, 16));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial support for Brightline Cordex Rectifiers regulation of the dc system");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of rack CAPTIN 300W");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Modbus Slave communication could fail when there are socket problems. (Cable disconnection, timeout, etc.)  - This problems appeared with the new Ethernet drivers of BSP 3.9. ");
			
			// Same DateTime as the previous release. The separate VersionInfo keeps this single
			// BugFix apart from the three entries above.
			v = new VersionInfo("SOFT 000031 18", "0.1.0.82", new DateTime(2011, 06, 16));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Problem with reload of current limitation regulation parameter (because development test on going with hard coded values)");
			
			v = new VersionInfo("", "0.1.0.84", new DateTime(2011, 06, 21));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Support of up to 4 master racks on the modbus interface. (Previously 4).  Modbus id 1-->4 are reserved for the 4 first DC Systems. If a request if sent to another id, the dc system 1 will reply.");

			v = new VersionInfo("SOFT 000031 19", "0.1.0.86", new DateTime(2011, 07, 12));
			new Change(ListOfChanges, v, ChangeType.Improvement, "The auto-save of records happening at midnight is now running in a separated thread to avoid any loss of communication and any problem in the main loop.");
			
			// The month argument 09 is an ordinary decimal literal in C#, equal to nine.
			v = new VersionInfo("SOFT 000031 20", "0.1.0.88", new DateTime(2011, 09, 11));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Added debug features to analyze Modbus problems (connection timeout, new sockets, etc.) ");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Support of rack 300W, with specific battery configuration possibilities with the help of the front button (electronic LVD)");

            // All five entries of this release are NewFeature. ChangeType is chosen per call, so a
            // release may hold any mix of types, including only one.
            v = new VersionInfo("", "0.1.0.96", new DateTime(2011, 11, 21));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "First official release supporting cordex 4kw rectifier, with new UCC");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "CanOpen Node definition is now managed to avoid any interference between new development and old qualified developments.  (Thanks to better use of the polymorphism)");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Complete support of LSS devices (Dynamic CanOpen node addressing for Cordex rectifiers)");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Optimization of the CAN and CANOpen layer to reduce cpu usage. Great result achieved, CPU usage reduced by more than 20%. This allows better reactivity through the communications interfaces. ");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Web interface allows minimizing parts of the tables, by group. ");
			
			v = new VersionInfo("", "0.1.0.98", new DateTime(2011, 11, 30));
			new Change(ListOfChanges, v, ChangeType.BugFix, "In configurations with multiple independent racks, Modbus data were not correctly updated when multiple request on different racks were processed during one second. ");

			v = new VersionInfo("", "0.1.0.100", new DateTime(2012, 2, 15));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Modbus Slave – Socket was closed if the device id did not exist. Comp@s will now send a Modbus exception according to the standard. ");
			new Change(ListOfChanges, v, ChangeType.BugFix, "In remote Site in relation of a remote power feeding system, the latitude position parameter was not set correctly. (And changed the longitude).");

			v = new VersionInfo("", "0.1.0.102", new DateTime(2012, 2, 23));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Modbus Slave – Do not reply anymore until modbus variable are updated on dc system creation. This avoids to send transiant 'fake' data");

			v = new VersionInfo("", "0.1.0.104", new DateTime(2012, 3, 15));
			new Change(ListOfChanges, v, ChangeType.BugFix, "GARDERA Inverter were not detected anymore correctly -broken with 1.0.96 ");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Remote Powering System was not detected anymore correctly - broken with 1.0.96");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Remote Power Feeding system - New alarm is generated 'Configuration problem' when the slot is empty but there is a configuration");
			
			v = new VersionInfo("SOFT 000031 21", "0.106.0.3", new DateTime(2012, 3, 22));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Changed the versioning method to allow modifications of release - 0.106.0.3 is the version after 0.1.0.104");
			
			// Fifteen entries, the largest block in this method: seven NewFeature, four
			// Improvement, then four BugFix. Reversed, the four BugFix rows come first, then the
			// Improvement rows, then the features.
			v = new VersionInfo("SOFT 000031 22", "0.110.0.3", new DateTime(2012, 7, 11));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "SNMP - Initial Support of monitoring of SNMP device like the Cordex CXC");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Added possibilites to store a fix information about alarms");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of 850W/1000W systems with embedded distribution.");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Auto detection of the rectifier model for smart energy");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Introduction of 'Absent' status for Cordex Rectifiers");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "New site control to remove absent equipments");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "New alarm at the site level to notify that the last configuration changes are not saved");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Remote Power Feeding - Added customer description element at the Remote Power Feeding System level");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Remote Power Feeding - Possiblitly to define the number of CEM03 by rack, in master/slave configuration --> up to 64 racks");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Better support of T2S inverter monitoring");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Better conversion from XML to XLS. (site.xml.xls) Can be used to generate a system user guide with the request : site.xml.xls?help=true&control=true");
			new Change(ListOfChanges, v, ChangeType.BugFix, "CAN Driver - Randomly, a can message was corrupted because of an OS interrupt during SPI communication");
			new Change(ListOfChanges, v, ChangeType.BugFix, "CAN Driver - The can driver was crashing when there was only one node on the bus and it was removed");
			new Change(ListOfChanges, v, ChangeType.BugFix, "It was no possible to reset to empty the list of required node on the can bus (config Required CAN Bus Node IDs)");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Changed unit of Rectifier Cordex 'Service Time'(s->m) and 'Converted Energy'(KJ->kwh)");
			
			// Three entries in the order NewFeature, Improvement, NewFeature. Reversal shows the
			// second NewFeature first.
			v = new VersionInfo("SOFT 000031 23", "0.111.0.3", new DateTime(2012, 7, 31));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of multiple Inverter System (T2S)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Allow to limit the request of one CAN message at the time (for T2S)");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial support of Brightline CXC over SNMP");

            v = new VersionInfo("", "0.111.0.5", new DateTime(2012, 10, 12));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Corrected bugs in Cordex regulation, load sharing was wrong if canid did not match rectifier id");
			
			// Types are interleaved in this block: a BugFix first, NewFeature and Improvement
			// mixed in the middle, and a NewFeature last. After reversal that final NewFeature is
			// shown at the top of this release's rows.
			v = new VersionInfo("SOFT 000031 24", "0.113.0.3", new DateTime(2012, 11, 15));
			new Change(ListOfChanges, v, ChangeType.BugFix, "SNMP walk was not working from top snmp node");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Introduced group possibilities for the alarm table");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Events are now automatically saved in a flat file : events_flat.xml. events.xml is converted on first boot.");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Group is now loaded from configuration.xml for any element, allowing total customisation of name/group of elements");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Possibility to rename Name and Group of any element from the web interface");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Initial limited support of Cordex Converters");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "Support of energy meter IEM3150 on RS485 bus");
            new Change(ListOfChanges, v, ChangeType.Improvement, "Improved RS485 modbus driver allowing different types of device on the same bus");
			new Change(ListOfChanges, v, ChangeType.Improvement, "CEM03 - Remote Site can now have an id > 100 (up to 1000)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Better implementation of the battery test for Cordex DC Systems");
			new Change(ListOfChanges, v, ChangeType.Improvement, "SNMP - Improved MIB compliance - Some oid related name were too long");
			new Change(ListOfChanges, v, ChangeType.BugFix, "SNMP - Traps content oids where shifted of 1");
            new Change(ListOfChanges, v, ChangeType.NewFeature, "Cordex - Initial support of firmware upgrade");

			// Eleven entries, BugFix and Improvement interleaved. The last one registered, a
			// BugFix, is the first shown for this release.
			v = new VersionInfo("SOFT 000031 25", "0.114.0.7", new DateTime(2012, 12, 17));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Randomly, system could reboot at midnight during data records saving");
			new Change(ListOfChanges, v, ChangeType.BugFix, "If events.xml was corrupted, the system could never start without deleting the file");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Better implementation of the data_record management. Thread safe and faster.");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Improvement of the DC bus voltage sense failure detection on Cordex");
            new Change(ListOfChanges, v, ChangeType.BugFix, "Digital Input alarm logic was inverted on ADIO 7-8-9-10. If you are using it, care required when upgrading.");
            new Change(ListOfChanges, v, ChangeType.Improvement, "More robust and faster startup");
            new Change(ListOfChanges, v, ChangeType.Improvement, "Reboot improved to reply to request, delayed by 10 seconds to allow events to be sent to Arm@da");
            new Change(ListOfChanges, v, ChangeType.BugFix, "After a 'Clear All Events' or 'Clear Events', the events were not rewritten to flash, and were present again at reboot. (broken in 0.113.0.3)");
            new Change(ListOfChanges, v, ChangeType.Improvement, "Optimisation of the Web Server - Faster and uses less memory when files are posted");
            new Change(ListOfChanges, v, ChangeType.Improvement, "Better support of zip files generation (site.xml.zip). The files are now fully compliant (before, it was a compressed stream)");
            new Change(ListOfChanges, v, ChangeType.BugFix, "PLC functions without arguments like $second() where broken unless used as $second(0)");

			// Five entries, two BugFix followed by three Improvement. Reversed, the Improvement
			// rows precede the fixes.
			v = new VersionInfo("SOFT 000031 26", "0.115.0.3", new DateTime(2012, 12, 20));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Reworked relay boolean condition on ADIOs. Possibility to configure normal condition as 'Energized' or 'De-Energized'.");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Some Alarm Set delay were not reloaded correctly after reboot, lile the bus voltage sense failure");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Better support of T2S alarms");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Support of the T2S with Media Inverters");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Relay of Alarm 'Missing Rectifiers' can now be saved in MCU");
			
			// Eight entries mixing all three types. The NewFeature registered last is shown first
			// for this release after reversal.
			v = new VersionInfo("SOFT 000031 27", "0.116.0.3", new DateTime(2013, 1, 16));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Fix for relay control problem on ADIO10 (introduced in 0.115.0.3 changes)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "New control elements to calibrate voltage and currents on ADIO10");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "When the Site Name is configured, it is now the title of the web page. This needs a complete refresh of the web page (Ctrl-F5)");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Inverter system with T2S - Save to T2s is now more reliable");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Inverter system with T2S - New control element to Turn On/Off all modules");
			new Change(ListOfChanges, v, ChangeType.Improvement, "New parameters for site.xml, allowing to download only some resolutions of the records (day, hour, minute, second). By default, it retrieves only dayly and hourly data records/");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Finalization of the equalize feature for Cordex dc systems");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Implementation of the periodic automatic battery test");
						
			// Five entries in the order BugFix, two Improvement, two NewFeature. Reversal puts the
			// two NewFeature rows at the top of this release.
			v = new VersionInfo("SOFT 000031 28", "0.117.0.3", new DateTime(2013, 1, 21));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Fix bug introduced in 0.116.0.3 about the data record xml generation)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Remote Site: Alarms list is updated depending on remote system (no fan alarm with 60W module for example)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Remote Power System: Alarms are now grouped");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Web Server: Display the Site Name as title of the web page");
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Display the Serial Number of Cordex Rectifier and Inverters in the left menu and on top of the element tables, display the reference for systems");
			
			v = new VersionInfo("SOFT 000031 29", "0.118.0.3", new DateTime(2013, 1, 23));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Fix bug introduced in 0.113.0.3 - If the site id is changed to anything starting with 1 like 11, 1021, etc. A stack overflow can happen at next reboot." );
			new Change(ListOfChanges, v, ChangeType.Improvement, "Inverter system - Support of ETSI XML posting for real time events in Armada.");

			// Six entries, one BugFix followed by five Improvement. The BugFix ends up last among
			// this release's rows once reversed.
			v = new VersionInfo("SOFT 000031 30", "0.119.0.3", new DateTime(2013, 2, 19));
			new Change(ListOfChanges, v, ChangeType.BugFix, "Fix bug : element change event where not added to the correct equipment.");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Optimised version of the XML posting to Armada. Description, Data, Alarm, Config of the equipment are also sent.");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Remote Site - New control to copy address from the top site level (not the street).");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Remote Site - Address is copied from Top Site on first creation");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Up Converter System: Set/Clear Delay of the slot alarm increased to 15");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Default Post XML timeout changed to 100 seconds (was 2 seconds)");
	
			v = new VersionInfo("SOFT 000031 31", "0.120.0.3", new DateTime(2013, 3, 8));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Cordex DC-System : Check that the voltage measurement has been refreshed recently, before regulating bus voltage. ");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Cordex DC-System : Improved bus voltage regulation - reduce possible 100mV oscillation with ADIO10");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Inverter System - Optimisation of the bandwidth usage to allow more inverter systems (up to 20 T2S - More should be possible after validation)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Inverter System - The system id is now saved with the CAN LSS information - allows to keep the same system order after a reboot");
			new Change(ListOfChanges, v, ChangeType.Improvement, "Inverter System - Added a 1 minute delay before creating the inverters to avoid id transient.");

			// Two entries, NewFeature then BugFix. Reversed, the BugFix is shown first.
			v = new VersionInfo("SOFT 000031 32", "0.121.0.3", new DateTime(2013, 3, 21));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Remote Power Feeding: Support of new 120W remote module.");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Cordex DC System: Solved transient dc mode changed to safe mode (bug introduced in 0.120.0.3");

			v = new VersionInfo("SOFT 000031 33", "0.122.0.3", new DateTime(2013, 4, 9));
			new Change(ListOfChanges, v, ChangeType.BugFix, "SNMP - Walk was not going anymore inside the dc system. Broken in 0.113.0.3");
			new Change(ListOfChanges, v, ChangeType.Improvement, "SNMP - GlobalAlarmSeverityLevel of each equipment is now sent as an Integer (OctetString previously)");
			new Change(ListOfChanges, v, ChangeType.Improvement, "SNMP - renamed Daltalia to Ixdefen in Mib due to company name change.");
			new Change(ListOfChanges, v, ChangeType.Improvement, "SNMP - Get next will now work from base oid iso.org.dod.internet");
			// Single quotes need no escaping in a regular C# string; only double quotes and
			// backslashes do. The integers quoted in this text are part of the description and are
			// not read by any code here.
			new Change(ListOfChanges, v, ChangeType.Improvement, "SNMP - New oid entry 'xxxxGlobalAlarmSeverityTypeInt' for each equipment level. It is the same as the 'xxxxGlobalAlarmSeverityType' but as an integer (critical=4, major=3, minor=2, warning=1, none=0)");

			// This block and the next differ only in the last component of the version string.
			// Nothing in this method requires version strings to be unique or increasing.
			v = new VersionInfo("", "0.123.0.3", new DateTime(2013, 5, 30));
			new Change(ListOfChanges, v, ChangeType.NewFeature, "Remote Power : Support of new Module REC009");
			new Change(ListOfChanges, v, ChangeType.Improvement, "XML Events and Armada: Alarm table was not sent completelly. Real time for alarm clear events is now ok.");
			new Change(ListOfChanges, v, ChangeType.Improvement, "XML Events and Armada: Alarms are now correctly cleared for CAR rectifier, and sent also in realtime");
			new Change(ListOfChanges, v, ChangeType.Improvement, "XML Events and Armada: After equipment creation, data sync is done for descriptions, alarms, data, events and configs");
			new Change(ListOfChanges, v, ChangeType.BugFix, "Rack ACE102FALP - Module position issue with 2-slot distribution.");

			// The final block registered, so its entry is the first row AppendChangesHtml renders.
			// To appear above it, a new release must be added after this block; a release inserted
			// elsewhere would sit out of sequence in the newest-first output.
			v = new VersionInfo("", "0.123.0.4", new DateTime(2013, 6, 13));
			new Change(ListOfChanges, v, ChangeType.Improvement, "Table documentation generator for T2s (Inverter), Cordex Rectifiers and Cordex Dc System");
			
			
		}
		#endregion
	}
}
