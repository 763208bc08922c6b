/*
 * Represents one module reached through an Ethernet gateway. It keeps one CBOR-backed entry per
 * data id and takes incoming values by integer key. It publishes those values to an Equipment as
 * description, data and control elements. The constructor builds every entry. After that, Update
 * replaces the CBOR object of an entry already held in DicoCbors, under a lock on that dictionary
 * that AppendAllInfo also takes. The AddTo methods register elements that read the entries, and
 * they leave out AC items when Typ is 4 or the equipment is a Converter. The control actions send
 * this module's Serial and Typ to the gateway as a one-item array.
 */
using System;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using ZalmeMex.Entry;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using System.Collections.Generic;
using ZalmeMex.CStr;
using System.Reflection;
using System.Windows.Forms;
using HydraObject;
using System.Runtime.CompilerServices;
using System.Text;
using PeterO.Cbor;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    public class GarderaConverter 
    {
		
		/// <summary>
		/// Serial and Typ are copied into every module request the Action methods send, and Serial
		/// is also shown as the serial number description.
		/// </summary>
		public int Serial;
		/// <summary>
		/// Typ equal to 4 makes AddToDescriptionTable skip the nominal AC voltage, nominal VA and
		/// the three group entries.
		/// </summary>
		public int Typ;
		/// <summary>
		/// Map from integer key to entry that Update writes into and AppendAllInfo enumerates. Both
		/// lock this same object.
		/// </summary>
		public Dictionary<int, CborEntry> DicoCbors;
		
		/// <summary>
		/// Each entry below is created with this converter and one HydraDataIds value. The Uint or
		/// Float type decides how the entry is typed when elements read it.
		/// </summary>
		public CborEntryUint CbStatusOutput;
		public CborEntryFloat CbVoltageOutput;
		public CborEntryFloat CbCurrentOutput;
		public CborEntryFloat CbPowerOutput;
		
		public CborEntryUint CbStatusAcIn;
		public CborEntryFloat CbVoltageAcIn;
		public CborEntryFloat CbCurrentAcIn;
			
		public CborEntryUint CbStatusDc;
		public CborEntryFloat CbVoltageDc;
		public CborEntryFloat CbCurrentDc;

		public CborEntryFloat CbPowerAcIn;
		public CborEntryFloat CbPowerDc;
		public CborEntryFloat CbTemperature;
		public CborEntryFloat CbFrequencyAcIn;
		public CborEntryFloat CbFrequencyAcOut;

		public CborEntryUint CbThdAcIn;
		public CborEntryUint CbLifeTime;
		public CborEntryUint CbFanAges;
		public CborEntryUint CbFanAlarmCountdown;
		
		public CborEntryUint CbPhase;
		public CborEntryUint CbGroupAc;
		public CborEntryUint CbGroupDc;
		public CborEntryUint CbErrorInverter;
		public CborEntryUint CbStateDc;
		public CborEntryUint CbStateAcIn;
		public CborEntryUint CbAlarmInverter;
		public CborEntryUint CbErrorRecoverable;
		public CborEntryUint CbErrorNotRecoverable;
		public CborEntryUint CbErrorAcIn;
		public CborEntryUint CbErrorDc;
		public CborEntryUint CbSerialNumber;
		public CborEntryUint CbSoftMajor;
		public CborEntryUint CbSoftMinor;
		public CborEntryUint CbSoftBuild;
		public CborEntryFloat CbPowerNominalWatt;
		public CborEntryFloat CbPowerNominalVoltAmpere;
		public CborEntryFloat CbVoltageNominalAc;
		public CborEntryUint CbFrequencyNominalAc;
		public CborEntryFloat CbVoltageNominalDc;
		public CborEntryUint CbTypeDevice;
        public CborEntryUint CbDeviceBehaviour;
		public CborEntryUint CbStatusCharger;
		
		/// <summary>
		/// Gateway that receives the locate, on, off and fan-reset requests built from Serial and
		/// Typ.
		/// </summary>
		EthernetInviewGw _ethernetInviewGw;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GarderaConverter(EthernetInviewGw gateway, int serial, int typ)
		{
            // The dictionary is created before any entry is built, because each entry constructor
            // receives this.
            DicoCbors = new Dictionary<int, CborEntry>();
     
            Serial = serial;
            Typ = typ;
            _ethernetInviewGw = gateway;
            
			// Status, group, error and version values are built as Uint entries, and measurements
			// as Float entries. FrequencyNominalAc is a Uint even though the other frequencies are
			// Float.
			CbStatusOutput = new CborEntryUint(this, HydraDataIds.StatusOutput);
            CbVoltageOutput = new CborEntryFloat(this, HydraDataIds.VoltageOutput);
            CbCurrentOutput = new CborEntryFloat(this, HydraDataIds.CurrentOutput);
            CbPowerOutput = new CborEntryFloat(this, HydraDataIds.PowerOutput);

            CbStatusAcIn = new CborEntryUint(this, HydraDataIds.StatusAcIn);
            CbVoltageAcIn = new CborEntryFloat(this, HydraDataIds.VoltageAcIn);
            CbCurrentAcIn = new CborEntryFloat(this, HydraDataIds.CurrentAcIn);
        
            CbStatusDc = new CborEntryUint(this, HydraDataIds.StatusDc);
            CbVoltageDc = new CborEntryFloat(this, HydraDataIds.VoltageDc);
            CbCurrentDc = new CborEntryFloat(this, HydraDataIds.CurrentDc);
           
            CbPowerAcIn = new CborEntryFloat(this, HydraDataIds.PowerAcIn);
            CbPowerDc = new CborEntryFloat(this, HydraDataIds.PowerDc);
            CbTemperature = new CborEntryFloat(this, HydraDataIds.Temperature);
            CbFrequencyAcIn = new CborEntryFloat(this, HydraDataIds.FrequencyAcIn);
            CbFrequencyAcOut = new CborEntryFloat(this, HydraDataIds.FrequencyAcOut);
          
            CbThdAcIn = new CborEntryUint(this, HydraDataIds.ThdAcIn);
            CbLifeTime = new CborEntryUint(this, HydraDataIds.LifeTime);
            CbFanAges = new CborEntryUint(this, HydraDataIds.FanAges);
            CbFanAlarmCountdown = new CborEntryUint(this, HydraDataIds.FanAlarmCountdown);
            CbPhase = new CborEntryUint(this, HydraDataIds.Phase);
            CbGroupAc = new CborEntryUint(this, HydraDataIds.GroupAc);
            CbGroupDc = new CborEntryUint(this, HydraDataIds.GroupDc);
            CbErrorInverter = new CborEntryUint(this, HydraDataIds.ErrorInverter);
            CbStateDc = new CborEntryUint(this, HydraDataIds.StateDc);
            CbStateAcIn = new CborEntryUint(this, HydraDataIds.StateAcIn);
            CbAlarmInverter = new CborEntryUint(this, HydraDataIds.AlarmInverter);
            CbErrorRecoverable = new CborEntryUint(this, HydraDataIds.ErrorRecoverable);
            CbErrorNotRecoverable = new CborEntryUint(this, HydraDataIds.ErrorNotRecoverable);
            CbErrorAcIn = new CborEntryUint(this, HydraDataIds.ErrorAcIn);
            CbErrorDc = new CborEntryUint(this, HydraDataIds.ErrorDc);
            CbSerialNumber = new CborEntryUint(this, HydraDataIds.SerialNumber);
            CbSoftMajor = new CborEntryUint(this, HydraDataIds.SoftMajor);
            CbSoftMinor = new CborEntryUint(this, HydraDataIds.SoftMinor);
            CbSoftBuild = new CborEntryUint(this, HydraDataIds.SoftBuild);
            CbPowerNominalWatt = new CborEntryFloat(this, HydraDataIds.PowerNominalWatt);
            CbPowerNominalVoltAmpere = new CborEntryFloat(this, HydraDataIds.PowerNominalVoltAmpere);
            CbVoltageNominalAc = new CborEntryFloat(this, HydraDataIds.VoltageNominalAc);
            CbFrequencyNominalAc = new CborEntryUint(this, HydraDataIds.FrequencyNominalAc);
            CbVoltageNominalDc = new CborEntryFloat(this, HydraDataIds.VoltageNominalDc);
     
            CbTypeDevice = new CborEntryUint(this, HydraDataIds.TypeDevice);           
			CbDeviceBehaviour = new CborEntryUint(this, HydraDataIds.DeviceBehaviour);
			CbStatusCharger = new CborEntryUint(this, HydraDataIds.StatusCharger);
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update(int key, CBORObject obj)
		{
			// The lock keeps this write apart from AppendAllInfo, so a dump never interleaves with
			// replacing an entry's CborObject.
			lock(DicoCbors)
			{	
				// Only keys already present are updated. A value for an unknown key is dropped,
				// and no new entry is added here.
				if(DicoCbors.ContainsKey(key))
				{	
					// Replaces the whole CBOR object of the existing entry rather than adding a
					// new entry to the dictionary.
					DicoCbors[key].CborObject = obj;	
				}
				else
					GC.KeepAlive(key);
			}

		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSoftwareVersion()
		{
			// Joins the three version entries with dots, so major 2, minor 5 and build 17 give
			// "2.5.17". Each part appears as its entry's GetString renders it.
			return CbSoftMajor.GetString + "." + CbSoftMinor.GetString + "." + CbSoftBuild.GetString;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public  void AddToDescriptionTable(Equipment equ)
		{
	        // Indexes 5 and 6 take their values from delegates. The serial number comes from the
	        // Serial field passed to the constructor, not from CbSerialNumber.
	        new ElementDescription(equ, 5, CStrGeneral.SerialNumber, CStrGeneral.ProductInfo, null, new EntryDelegates.MyGetDelegate(()=>this.Serial.ToString()), null, "Serial Number", LicInfo.Basic);
	        new ElementDescription(equ, 6, CStrGeneral.Version, CStrGeneral.ProductInfo, null, new EntryDelegates.MyGetDelegate(GetSoftwareVersion), null, "Software Revision", LicInfo.Basic);

	        // Typ 4 leaves out the AC nominal voltage at index 12, so that index is simply absent
	        // for such modules.
	        if(Typ!=4)
	        {
	        	ElementDescription edf  = new ElementDescription(equ, 12, CStrInverter.NominalACVoltage, CStrGeneral.ProductInfo, null, CbVoltageNominalAc, "Nominal AC Voltage", LicInfo.Basic); //AC
	        	edf.Unit = SomeEnum.Unit.Volt;
	        }
	        // Nominal DC voltage and nominal power in watts are registered for every Typ.
	        ElementDescription edt  = new ElementDescription(equ, 13, CStrInverter.NominalDCVoltage, CStrGeneral.ProductInfo, null, CbVoltageNominalDc, "Nominal DC Voltage", LicInfo.Basic); //DC
	        edt.Unit = SomeEnum.Unit.Volt;
	        ElementDescription edt2  = new ElementDescription(equ, 14, CStrInverter.NominalPowerInWatt, CStrGeneral.ProductInfo, null, CbPowerNominalWatt, "Nominal Power in Watt", LicInfo.Basic);
	        edt2.Unit = SomeEnum.Unit.Watt;
	        
	        // The second Typ check covers the VA rating and the live group configuration at
	        // indexes 21 to 23, which are AC-only items.
	        if(Typ!=4)
	        { 
	        	//Only AC
	        	ElementDescription edt3  = new ElementDescription(equ, 15, CStrInverter.NominalPowerInVA, CStrGeneral.ProductInfo, null, CbPowerNominalVoltAmpere, "Nominal Power in VA", LicInfo.Basic);
	        	edt3.Unit = SomeEnum.Unit.Watt;
	        

		        // The AC output group description reads CbPhase, while the AC and DC input groups
		        // read CbGroupAc and CbGroupDc.
		        new ElementDescription(equ, 21, CStrGeneric.ACOutputGroup, CStrInverter.LiveConfiguration, null, CbPhase, "Inverter module AC output group", LicInfo.Basic);
		        new ElementDescription(equ, 22, CStrGeneric.ACInputGroup, CStrInverter.LiveConfiguration, null, CbGroupAc, "Inverter module AC input group", LicInfo.Basic);
		        new ElementDescription(equ, 23, CStrGeneric.DCInputGroup, CStrInverter.LiveConfiguration, null, CbGroupDc, "Inverter module DC input group", LicInfo.Basic);
		        
		        
	        }
        }
		
    
		[MethodImpl(MethodImplOptions.NoInlining)]
		public  void AddToAlarmTable(Equipment equ) {
		

		}
	
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public  void AddToDataTable(Equipment bindedEqu)
		{
			// Equipment that is a Converter is treated as DC only. That drops AC input items and
			// relabels the output group as DC output.
			bool isDcOnly = (bindedEqu is Converter);
			
			// Both branches use index 2 and the same status lambdas, and differ only in label and
			// description. Index 2 therefore exists in either case.
			if(isDcOnly)
	        	new ElementData(bindedEqu, 2, CStrInverter.DCOutputStatus, CStrInverter.ModuleStatus, null, SomeEnum.Unit.NoneNumber, ()=>GarderaConverterStatus.StatusOutToString(CbStatusOutput.Value), ()=>CbStatusOutput.Value, RecordMode.DisabledByDefault, "Module DC output status", LicInfo.Basic);
			else        
	        	new ElementData(bindedEqu, 2, CStrInverter.ACOutputStatus, CStrInverter.ModuleStatus, null, SomeEnum.Unit.NoneNumber, ()=>GarderaConverterStatus.StatusOutToString(CbStatusOutput.Value), ()=>CbStatusOutput.Value, RecordMode.DisabledByDefault, "Module AC output status", LicInfo.Basic);
	        	
	        
	        // Index 3 for AC input status exists only when the equipment is not a Converter,
	        // leaving a gap between 2 and 4 otherwise.
	        if(!isDcOnly)
	        	new ElementData(bindedEqu, 3, CStrInverter.ACInputStatus, CStrInverter.ModuleStatus, null, SomeEnum.Unit.NoneNumber, ()=>GarderaConverterStatus.StatusAcToString(CbStatusAcIn.Value), ()=>CbStatusAcIn.Value, RecordMode.DisabledByDefault, "Module AC input status", LicInfo.Basic);
	        	
	        // DC input status at index 4 is registered in both cases. Each status element exposes
	        // a text form through GarderaConverterStatus and the raw Value as its number.
	        new ElementData(bindedEqu, 4, CStrInverter.DCInputStatus, CStrInverter.ModuleStatus, null, SomeEnum.Unit.NoneNumber, ()=>GarderaConverterStatus.StatusDcToString(CbStatusDc.Value), ()=>CbStatusDc.Value, RecordMode.DisabledByDefault, "Module DC input status", LicInfo.Basic);
	        
	        // Temperature is bound to the entry itself rather than lambdas, and it is the one data
	        // element here without a license argument.
	        new ElementData(bindedEqu, 5, CStrSensAct.Temperature, CStrInverter.ModuleStatus, null, SomeEnum.Unit.DegreeCelcius, CbTemperature, RecordMode.DisabledByDefault, "Temperature");
	       
	        // Index 6 shows the AC output group, read from CbPhase, as both string and number.
	        if(!isDcOnly)
	        	new ElementData(bindedEqu, 6, CStrGeneric.ACOutputGroup, CStrInverter.ModuleStatus, null, SomeEnum.Unit.NoneNumber, ()=>CbPhase.ValueString, ()=>CbPhase.Value, RecordMode.DisabledByDefault, "Module Phase", LicInfo.Basic);
	        	        
	        // typeStr is the group heading for output voltage, current and power: AC output by
	        // default, DC output for a Converter.
	        StrPtr typeStr = CStrGeneric.ACOutput;
	        
	        if(isDcOnly)
	        	typeStr = CStrGeneric.DCOutput;
	        
	        // Of the output values only current and power are recorded by default. Voltage and
	        // every input value start disabled.
	        new ElementData(bindedEqu, 11, CStrRectifier.OutputVoltage, typeStr, null, SomeEnum.Unit.Volt, CbVoltageOutput, RecordMode.DisabledByDefault, "Output voltage in volts");
	        new ElementData(bindedEqu, 12, CStrGeneric.OutputCurrent, typeStr, null, SomeEnum.Unit.Ampere, CbCurrentOutput, RecordMode.EnabledByDefault, "Output current in amperes");
	        new ElementData(bindedEqu, 13, CStrGeneric.OutputPower, typeStr, null, SomeEnum.Unit.Watt, CbPowerOutput, RecordMode.EnabledByDefault, "Output power in watts");
	      
	        // AC input voltage, current, power and frequency occupy 21 to 23 and 25. Index 24 is
	        // not used, and CbFrequencyAcOut and CbThdAcIn get no element.
	        if(!isDcOnly)
	        {
		        new ElementData(bindedEqu, 21, CStrGeneric.InputVoltage, CStrInverter.ACInput, null, SomeEnum.Unit.Volt, CbVoltageAcIn, RecordMode.DisabledByDefault, "AC input voltage");
		        new ElementData(bindedEqu, 22, CStrGeneric.InputCurrent, CStrInverter.ACInput, null, SomeEnum.Unit.Ampere, CbCurrentAcIn, RecordMode.DisabledByDefault, "AC input current");
		        new ElementData(bindedEqu, 23, CStrGeneric.InputPower, CStrInverter.ACInput, null, SomeEnum.Unit.Watt, CbPowerAcIn, RecordMode.DisabledByDefault, "AC input power in watts");
		        new ElementData(bindedEqu, 25, CStrInverter.InputFrequency, CStrInverter.ACInput, null, SomeEnum.Unit.Hertz, CbFrequencyAcIn, RecordMode.DisabledByDefault, "AC Input Frequency");
		        
			}
	      
	        // DC input values at 31 to 33 are registered for every equipment type.
	        new ElementData(bindedEqu, 31, CStrGeneric.InputVoltage, CStrInverter.DCInput, null, SomeEnum.Unit.Volt, CbVoltageDc, RecordMode.DisabledByDefault, "DC input voltage");
	        new ElementData(bindedEqu, 32, CStrGeneric.InputCurrent, CStrInverter.DCInput, null, SomeEnum.Unit.Ampere, CbCurrentDc, RecordMode.DisabledByDefault, "DC input current");  
	        new ElementData(bindedEqu, 33, CStrGeneric.InputPower, CStrInverter.DCInput, null, SomeEnum.Unit.Watt, CbPowerDc, RecordMode.DisabledByDefault, "DC input power");  
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public  void AddToConfigTable(Equipment bindedEqu)
		{
		
	        
		}
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ActionLocate()
		{
			// Identifies this module to the gateway by S set to Serial and M set to Typ.
			HydraObject.InviewModule mod = new HydraObject.InviewModule();
			mod.S = Serial;
			mod.M = Typ;
			
			// The gateway takes an array of modules, so a single module is wrapped in a
			// one-element list and converted.
			List<HydraObject.InviewModule> lm = new List<HydraObject.InviewModule>();
			lm.Add(mod);
			
			// Sends a locate request for this module only.
			_ethernetInviewGw.Blink(lm.ToArray());
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ActionSetOn()
		{
			HydraObject.InviewModule mod = new HydraObject.InviewModule();
			mod.S = Serial;
			mod.M = Typ;
			
			List<HydraObject.InviewModule> lm = new List<HydraObject.InviewModule>();
			lm.Add(mod);
			
			// Asks the gateway to switch this module on, using the same one-module array as the
			// locate action.
			_ethernetInviewGw.SetOn(lm.ToArray());
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ActionSetOff()
		{
			HydraObject.InviewModule mod = new HydraObject.InviewModule();
			mod.S = Serial;
			mod.M = Typ;
			
			List<HydraObject.InviewModule> lm = new List<HydraObject.InviewModule>();
			lm.Add(mod);
			
			// Asks the gateway to switch this module off.
			_ethernetInviewGw.SetOff(lm.ToArray());
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ActionFanHasBeenReplaced()
		{
			HydraObject.InviewModule mod = new HydraObject.InviewModule();
			mod.S = Serial;
			mod.M = Typ;
			
			List<HydraObject.InviewModule> lm = new List<HydraObject.InviewModule>();
			lm.Add(mod);
			
			// Sends the fan alarm reset for this module after its fan has been replaced.
			_ethernetInviewGw.ResetFanAlarm(lm.ToArray());
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public  void AddToControlTable(Equipment bindedEqu)
		{
			// Each control ignores its input s, calls the matching Action method and then reports
			// CommandExecuting. The result says only that the gateway call returned, not what the
			// module did.
			new ElementControl(bindedEqu, 1, CStrInverter.StartLocateInverter, CStrInverter.InverterFunctions, null, (s)=>{ActionLocate(); return SomeEnum.SetValueCode.CommandExecuting;}, "Locate the inverter module.", false, null);
			new ElementControl(bindedEqu, 11, CStrInverter.TurnOnModule, CStrInverter.InverterFunctions, null, (s)=>{ActionSetOn(); return SomeEnum.SetValueCode.CommandExecuting;}, "Turn on the inverter module.", false, null);
			new ElementControl(bindedEqu, 12, CStrInverter.TurnOffModule, CStrInverter.InverterFunctions, null, (s)=>{ActionSetOff(); return SomeEnum.SetValueCode.CommandExecuting;}, "Turn off the inverter module.", false, null);
			new ElementControl(bindedEqu, 15, CStrInverter.ResetFanLifeElapsedAlarm, CStrInverter.InverterFunctions, null, (s)=>{ActionFanHasBeenReplaced(); return SomeEnum.SetValueCode.CommandExecuting;}, "Reset the Fan Life Elapsed alarm.", false, null);			
		}
		
    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetHydraName(HydraDataIds dataIds)
		{
			// Most ids map to a text equal to their enum name. FanAlarmCountdown maps to
			// "AlarmCountdown", and the three Soft ids map to "SoftVersion" plus Major, Minor or
			// Build.
			switch (dataIds)
			{
				case HydraDataIds.StatusOutput			: return "StatusOutput";
				case HydraDataIds.VoltageOutput			: return "VoltageOutput";
				case HydraDataIds.CurrentOutput			: return "CurrentOutput";
				case HydraDataIds.PowerOutput			: return "PowerOutput";
				
				case HydraDataIds.StatusAcIn			: return "StatusAcIn"; 
				case HydraDataIds.VoltageAcIn			: return "VoltageAcIn"; 
				case HydraDataIds.CurrentAcIn			: return "CurrentAcIn"; 			
				
				case HydraDataIds.StatusDc				: return "StatusDc"; 
				case HydraDataIds.VoltageDc				: return "VoltageDc"; 
				case HydraDataIds.CurrentDc				: return "CurrentDc"; 
				
				case HydraDataIds.PowerAcIn			    : return "PowerAcIn"; 
				case HydraDataIds.PowerDc				: return "PowerDc"; 
				case HydraDataIds.Temperature			: return "Temperature"; 
				case HydraDataIds.FrequencyAcIn			: return "FrequencyAcIn"; 
				case HydraDataIds.FrequencyAcOut		: return "FrequencyAcOut"; 
				
				case HydraDataIds.ThdAcIn				: return "ThdAcIn"; 
				case HydraDataIds.LifeTime				: return "LifeTime"; 
				case HydraDataIds.FanAges				: return "FanAges"; 
				case HydraDataIds.FanAlarmCountdown		: return "AlarmCountdown"; 
				case HydraDataIds.Phase				    : return "Phase"; 
				case HydraDataIds.GroupAc				: return "GroupAc"; 
				case HydraDataIds.GroupDc				: return "GroupDc"; 
				case HydraDataIds.ErrorInverter			: return "ErrorInverter"; 
				case HydraDataIds.StateDc				: return "StateDc"; 
				case HydraDataIds.StateAcIn				: return "StateAcIn"; 
				case HydraDataIds.AlarmInverter			: return "AlarmInverter"; 
				case HydraDataIds.ErrorRecoverable		: return "ErrorRecoverable"; 
				case HydraDataIds.ErrorNotRecoverable	: return "ErrorNotRecoverable"; 
				case HydraDataIds.ErrorAcIn				: return "ErrorAcIn"; 
				case HydraDataIds.ErrorDc				: return "ErrorDc"; 
				case HydraDataIds.SerialNumber			: return "SerialNumber"; 
				case HydraDataIds.SoftMajor				: return "SoftVersionMajor"; 
				case HydraDataIds.SoftMinor				: return "SoftVersionMinor"; 
				case HydraDataIds.SoftBuild				: return "SoftVersionBuild"; 
				case HydraDataIds.PowerNominalWatt		: return "PowerNominalWatt"; 
				case HydraDataIds.PowerNominalVoltAmpere: return "PowerNominalVoltAmpere"; 
				case HydraDataIds.VoltageNominalAc		: return "VoltageNominalAc"; 
				case HydraDataIds.FrequencyNominalAc	: return "FrequencyNominalAc"; 
				case HydraDataIds.VoltageNominalDc		: return "VoltageNominalDc"; 
				case HydraDataIds.TypeDevice			: return "TypeDevice"; 
				case HydraDataIds.DeviceBehaviour		: return "DeviceBehaviour"; 
				case HydraDataIds.StatusCharger			: return "StatusCharger"; 
  												
				// Any id not listed, including values outside the enum, yields "INVALID" rather
				// than an exception.
				default								    : return "INVALID";
			}
		            		
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAllInfo(StringBuilder strBuilder)
		{
			// Header columns are 7, 30, 14 and 6 characters wide and end with CRLF. Each row below
			// uses the same padding.
			strBuilder.Append("ind".PadRight(7) + "Name".PadRight(30) + "Value".PadRight(14) + "Valid".PadRight(6) +"\r\n");
			
			// Holds the lock Update uses, so no CborObject is swapped while rows are formatted.
			lock(DicoCbors)
			{
				// Rows follow the dictionary's enumeration order, not index order.
				foreach(CborEntry ent in DicoCbors.Values)
				{
					// The index is zero-padded to three digits, so 7 becomes "007". PadRight never
					// truncates, so a name over 30 or a value over 14 characters shifts the later
					// columns of that row.
					strBuilder.Append(ent.Index.ToString("000", StringMgr.TheCultureInfo).PadRight(7)+ ent.Key.Str.PadRight(30) + ent.ValueString.PadRight(14) + ent.Valid.ToString(StringMgr.TheCultureInfo).PadRight(6) + "\r\n");
				}
			}
		}
		
    }
}
