using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Devices.CanOpen.Gardera;
using System.Collections.Generic;
using OdEntCollection = ZalmeMex.Features.CanOpen.OdEntries.OdEntCollection;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;
#if CECOMPLET
#endif

namespace ZalmeMex.CanOpen.Nodes
{

	/// <summary>
	/// Two State Inverter ODs for one inverter module
	/// </summary>
	public class T2SInverterModule : OdEntCollection
	{
		/// <summary>
		/// Config Od for EXTENDED
		/// </summary>
		public struct ConfigurExtT2SInverter
		{
			public ZalmeMex.Entry.EntUintCf Address;
			public ZalmeMex.Entry.EntUintCf PhaseNumber;
			public ZalmeMex.Entry.EntUintCf ACGroup;
			public ZalmeMex.Entry.EntUintCf DCGroup;
		};
		public ConfigurExtT2SInverter _config;
		private readonly NodeT2S _nodeT2S;
		private readonly ushort _index;
		private uint _inverterAddress;

		public OdEntUInt OdLiveModule01EStatusACOut;
		public OdEntUInt OdLiveModule01EStatusACIn;
		public OdEntUInt OdLiveModule01EStatusDCIn;
		public OdEntUInt OdLiveModule01BAddress;
		public OdEntUInt OdLiveModule01BLoadPosition;
		public OdEntUInt OdLiveModule01BLoadRatioW;
		public OdEntUInt OdLiveModule01BLoadRatioVa;
		public OdEntUInt OdLiveModule01ISerialNumber;
		public OdEntFloat OdLiveModule01WVout;
		public OdEntFloat OdLiveModule01WIout;
		public OdEntUInt OdLiveModule01WPoutW;
		public OdEntUInt OdLiveModule01WPoutVa;
		public OdEntFloat OdLiveModule01WVinAC;
		public OdEntFloat OdLiveModule01WIinAC;
		public OdEntUInt OdLiveModule01WPinAcw;
		public OdEntUInt OdLiveModule01WPinAcva;
		public OdEntFloat OdLiveModule01WacInFreq;
		public OdEntFloat OdLiveModule01WVinDC;
		public OdEntFloat OdLiveModule01WIinDC;
		public OdEntUInt OdLiveModule01WPinDC;
		public OdEntUInt OdLiveModule01WTemperature;
		public OdEntUInt OdLiveModule01WSoftVersion;
		public OdEntUInt OdLiveModule01LBusErrorCnt;
		public OdEntUInt OdLiveModule01BPhaseNumber;
		public OdEntUInt OdLiveModule01BStatusMod;
		public OdEntUInt OdLiveModule01BStatusAC;
		public OdEntUInt OdLiveModule01BStatusDC;
		public OdEntUInt OdLiveModule01BGroupAC;
		public OdEntUInt OdLiveModule01BGroupDC;
		public OdEntUInt OdLiveModule01BRestrained;
		public OdEntFloat OdLiveModule01WVinNominalFreqAC;
		public OdEntUInt OdLiveModule01WPoutNominalW;
		public OdEntUInt OdLiveModule01WPoutNominalVa;
		public OdEntFloat OdLiveModule01WVinNominalAC;
		public OdEntFloat OdLiveModule01WVinNominalDC;
		public OdEntUInt OdLiveModule01BNoEpc;
		public OdEntUInt OdLiveModule01BDummy1;


		public ElementAlarm SpecificAlarm;
		public List<int> T2SInverterActiveSpecificAlarms;
		List<uint> ManagedAlarmIds = new List<uint>();

		/// <summary>
		/// Constructor
		/// </summary>
		public T2SInverterModule(NodeT2S nodeT2S, ushort id)
		{
			_config = new ConfigurExtT2SInverter();

			_inverterAddress = id;

			if (id < 1 || id > 32)
				return;

			_index = (ushort)(0x2100 + id);
			_nodeT2S = nodeT2S;

			_config.Address = new EntUintCf(_nodeT2S, "ModuleAddress" + id.ToString(), 0, 0, 32);
			_config.PhaseNumber = new EntUintCf(_nodeT2S, "ModulePhaseNumber" + id.ToString(), 0, 0, 8);
			_config.ACGroup = new EntUintCf(_nodeT2S, "ModuleACGroup" + id.ToString(), 0, 0, 4);
			_config.DCGroup = new EntUintCf(_nodeT2S, "ModuleDCGroup" + id.ToString(), 0, 0, 8);

			string rootname = "Mod" + id;
			this.OdLiveModule01EStatusACOut = new OdEntUInt(_nodeT2S, rootname + "StatusAcOut", this._index, 0x01, 0x01, 15000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01EStatusACOut);
			this.OdLiveModule01EStatusACIn = new OdEntUInt(_nodeT2S, rootname + "StatusAcIn", this._index, 0x02, 0x01, 15000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01EStatusACIn);
			this.OdLiveModule01EStatusDCIn = new OdEntUInt(_nodeT2S, rootname + "StatusDcIn", this._index, 0x03, 0x01, 15000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01EStatusDCIn);
			this.OdLiveModule01BAddress = new OdEntUInt(_nodeT2S, rootname + "Address", this._index, 0x04, 0x01, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01BAddress);
			this.OdLiveModule01BLoadPosition = new OdEntUInt(_nodeT2S, rootname + "LoadPos", this._index, 0x05, 0x01, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01BLoadPosition);
			this.OdLiveModule01BLoadRatioW = new OdEntUInt(_nodeT2S, rootname + "LoadRatioW", this._index, 0x06, 0x01, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01BLoadRatioW);
			this.OdLiveModule01BLoadRatioVa = new OdEntUInt(_nodeT2S, rootname + "LoadRatioVa", this._index, 0x07, 0x01, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01BLoadRatioVa);
			this.OdLiveModule01ISerialNumber = new OdEntUInt(_nodeT2S, rootname + "SN", this._index, 0x08, 0x04, 30000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01ISerialNumber);
			this.OdLiveModule01WVout = new OdEntFloat(_nodeT2S, rootname + "Vout", this._index, 0x09, 0x02, 20000, SomeDelegates.FloatDivideBy10FromUint16);
			this.Add(this.OdLiveModule01WVout);
			this.OdLiveModule01WIout = new OdEntFloat(_nodeT2S, rootname + "Iout", this._index, 0x0a, 0x02, 20000, SomeDelegates.FloatDivideBy10FromUint16);
			this.Add(this.OdLiveModule01WIout);
			this.OdLiveModule01WPoutW = new OdEntUInt(_nodeT2S, rootname + "PoutW", this._index, 0x0b, 0x02, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01WPoutW);
			this.OdLiveModule01WPoutVa = new OdEntUInt(_nodeT2S, rootname + "PoutVA", this._index, 0x0c, 0x02, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01WPoutVa);
			this.OdLiveModule01WVinAC = new OdEntFloat(_nodeT2S, rootname + "VInAc", this._index, 0x0d, 0x02, 20000, SomeDelegates.FloatDivideBy10FromUint16);
			this.Add(this.OdLiveModule01WVinAC);
			this.OdLiveModule01WIinAC = new OdEntFloat(_nodeT2S, rootname + "IInAc", this._index, 0x0e, 0x02, 20000, SomeDelegates.FloatDivideBy10FromUint16);
			this.Add(this.OdLiveModule01WIinAC);
			this.OdLiveModule01WPinAcw = new OdEntUInt(_nodeT2S, rootname + "PInAcW", this._index, 0x0f, 0x02, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01WPinAcw);
			this.OdLiveModule01WPinAcva = new OdEntUInt(_nodeT2S, rootname + "PInAcVA", this._index, 0x10, 0x02, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01WPinAcva);
			this.OdLiveModule01WacInFreq = new OdEntFloat(_nodeT2S, rootname + "InFreq", this._index, 0x11, 0x02, 20000, SomeDelegates.FloatDivideBy10FromUint16);
			this.Add(this.OdLiveModule01WacInFreq);
			this.OdLiveModule01WVinDC = new OdEntFloat(_nodeT2S, rootname + "VInDc", this._index, 0x12, 0x02, 20000, SomeDelegates.FloatDivideBy10FromUint16);
			this.Add(this.OdLiveModule01WVinDC);
			this.OdLiveModule01WIinDC = new OdEntFloat(_nodeT2S, rootname + "IInDc", this._index, 0x13, 0x02, 20000, SomeDelegates.FloatDivideBy10FromUint16);
			this.Add(this.OdLiveModule01WIinDC);
			this.OdLiveModule01WPinDC = new OdEntUInt(_nodeT2S, rootname + "WInDc", this._index, 0x14, 0x02, 20000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01WPinDC);
			this.OdLiveModule01WTemperature = new OdEntUInt(_nodeT2S, rootname + "Temp", this._index, 0x15, 0x02, 30000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01WTemperature);
			this.OdLiveModule01WSoftVersion = new OdEntUInt(_nodeT2S, rootname + "SoftVersion", this._index, 0x16, 0x02, 30000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01WSoftVersion);
			this.OdLiveModule01BPhaseNumber = new OdEntUInt(_nodeT2S, rootname + "PhaseNum", this._index, 0x18, 0x01, 30000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01BPhaseNumber);
			this.OdLiveModule01BStatusMod = new OdEntUInt(_nodeT2S, rootname + "StatusMod", this._index, 0x19, 0x01, 30000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01BStatusMod);
			this.OdLiveModule01BGroupAC = new OdEntUInt(_nodeT2S, rootname + "GroupAc", this._index, 0x1d, 0x01, 30000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01BGroupAC);
			this.OdLiveModule01BGroupDC = new OdEntUInt(_nodeT2S, rootname + "GroupDc", this._index, 0x1e, 0x01, 30000, SomeDelegates.OdUIntDelegateNothing);
			this.Add(this.OdLiveModule01BGroupDC);
		}

		/// <summary>
		/// To add elements to DATA Menu
		/// </summary>
		public void AddToDataTable(Equipment BindedEqu)
		{
			new ElementData(BindedEqu, 0x01, "Module Status", "Inverter Status", "", SomeEnum.Unit.None, 
				delegate()
				{
					string s = "";
					switch (this.OdLiveModule01BStatusMod.Value)
					{
						case 0:
							s = "Running"; break;
						case 0x53:
							s = "Manually off"; break;
						default:
							s = "Unknown"; break;
					}
					return s;
				},
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01BStatusMod.Value; },
				false, "Module Status", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x02, "AC Output Status", "Inverter Status", "", SomeEnum.Unit.None,
				delegate()
				{
					return NodeT2S.EStatusACOutToString(this.OdLiveModule01EStatusACOut.Value);
				},
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01EStatusACOut.Value; },
				false, "Module AC output status", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x03, "AC Input Status", "Inverter Status", "", SomeEnum.Unit.None,
				delegate()
				{
					return NodeT2S.EStatusACInToString(this.OdLiveModule01EStatusACIn.Value);
				},
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01EStatusACIn.Value; },
				false, "Module AC input status", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x04, "DC Input Status", "Inverter Status", "", SomeEnum.Unit.None,
				delegate()
				{
					return NodeT2S.EStatusDCInToString(this.OdLiveModule01EStatusDCIn.Value);
				},
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01EStatusDCIn.Value; },
				false, "Module DC input status", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x05, "Temperature", "Inverter Status", "", SomeEnum.Unit.DegreeCelcius,
				delegate()
				{
					uint u = 0;
					if (this.OdLiveModule01WTemperature.Valid)
						u = this.OdLiveModule01WTemperature.Value-273;
					return u.ToString("F1", CompasStaticVars.TheNumberFormat);
				},
				(ElementData.MyGetObjectDelegate)delegate {
					return this.OdLiveModule01WTemperature.Value; 
				},
				false, "Temperature", SomeEnum.LicOptions.Basic);

			new ElementData(BindedEqu, 0x0B, "Output Voltage", "AC Output", "", SomeEnum.Unit.Volt, delegate() { return this.OdLiveModule01WVout.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WVout.Value; },
				false, "Output voltage in volts", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x0C, "Output Current", "AC Output", "", SomeEnum.Unit.Ampere, delegate() { return this.OdLiveModule01WIout.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WIout.Value; },
				true, "Output current in amperes", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x0D, "Output Power", "AC Output", "", SomeEnum.Unit.Watt, delegate() { return this.OdLiveModule01WPoutW.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return (float)this.OdLiveModule01WPoutW.Value; },
				true, "Output power in watts", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x0E, "Output Apparent Power", "AC Output", "", SomeEnum.Unit.VA, delegate() { return this.OdLiveModule01WPoutVa.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WPoutVa.Value; },
				false, "Output apparent power in VA", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x10, "Load Position regarding input power source", "AC Output", "", SomeEnum.Unit.None, delegate() { return this.OdLiveModule01BLoadPosition.Value.ToString(CompasStaticVars.TheCultureInfo); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01BLoadPosition.Value; },
				false, "Position of the load regarding input power sources", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x11, "Loading Ratio in watts", "AC Output", "", SomeEnum.Unit.Percent, delegate() { return this.OdLiveModule01BLoadRatioW.Value.ToString(CompasStaticVars.TheCultureInfo); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01BLoadRatioW.Value; },
				false, "Loading ratio regarding power un watts", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x12, "Loading Ratio in VA", "AC Output", "", SomeEnum.Unit.Percent, delegate() { return this.OdLiveModule01BLoadRatioVa.Value.ToString(CompasStaticVars.TheCultureInfo); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01BLoadRatioVa.Value; },
				false, "Loading ratio regarding power un watts", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x15, "Input Voltage", "AC Input", "", SomeEnum.Unit.Volt, delegate() { return this.OdLiveModule01WVinAC.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WVinAC.Value; },
				false, "AC input voltage", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x16, "Input Current", "AC Input", "", SomeEnum.Unit.Ampere, delegate() { return this.OdLiveModule01WIinAC.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WIinAC.Value; },
				false, "AC input current", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x17, "Input Power", "AC Input", "", SomeEnum.Unit.Watt, delegate() { return this.OdLiveModule01WPinAcw.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WPinAcw.Value; },
				false, "AC input power in watts", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x18, "Input Apparent Power", "AC Input", "", SomeEnum.Unit.VA, delegate() { return this.OdLiveModule01WPinAcva.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WPinAcva.Value; },
				false, "AC apparent input power in VA", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x19, "Input Frequency", "AC Input", "", SomeEnum.Unit.hertz, delegate() { return this.OdLiveModule01WacInFreq.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WacInFreq.Value; },
				false, "AC Input Frequency", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x1F, "Input Voltage", "DC Input", "", SomeEnum.Unit.Volt, delegate() { return this.OdLiveModule01WVinDC.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
						(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WVinDC.Value; },
				false, "DC input voltage", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x20, "Input Current", "DC Input", "", SomeEnum.Unit.Ampere, delegate() { return this.OdLiveModule01WIinDC.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WIinDC.Value; },
				false, "DC input current", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x21, "Input Power", "DC Input", "", SomeEnum.Unit.Watt, delegate() { return this.OdLiveModule01WPinDC.Value.ToString("F1", CompasStaticVars.TheNumberFormat); },
				(ElementData.MyGetObjectDelegate)delegate { return this.OdLiveModule01WPinDC.Value; },
				false, "DC input power", SomeEnum.LicOptions.Basic);

			new ElementData(BindedEqu, 0x65, "Specific Id alarms", "Error list", "", SomeEnum.Unit.None,
				delegate()
				{
					string s = "";
					if (this.ActiveAlarmIds != null)
						for (int i = 0; i < this.ActiveAlarmIds.Count; i++)
						{
							s += ActiveAlarmIds[i].ToString();
							if (i != ActiveAlarmIds.Count - 1) s += ", ";
						}
					return s;
				},
				(ElementData.MyGetObjectDelegate)delegate { return 0; },
				false, "List of active manufacturer specific alarms", SomeEnum.LicOptions.Basic);
			new ElementData(BindedEqu, 0x66, "Alarm Name List", "Error list", "", SomeEnum.Unit.None,
				delegate()
				{
					string s = "";
					if (this.ActiveAlarmIds != null)
						for (int i = 0; i < this.ActiveAlarmIds.Count; i++)
						{
							uint id = this.ActiveAlarmIds[i];
							if (T2SAlarmDescriptions.DicoAlarms.ContainsKey(id))
							{
								if (s.Length > 0) s += ", ";
								s += T2SAlarmDescriptions.DicoAlarms[id].StringId;
							}
						}
					return s;
				},
				(ElementData.MyGetObjectDelegate)delegate { return 0; },
				false, "List of active manufacturer specific alarms", SomeEnum.LicOptions.Basic);
		}

		/// <summary>
		/// To add elements to DESCRIPTION Menu
		/// </summary>
		public void AddToDescriptionTable(Equipment equ)
		{
			new ElementDescription(equ, 0x05, "Serial Number", "Product Info", "", delegate() { return this.OdLiveModule01ISerialNumber.Value.ToString(CompasStaticVars.TheCultureInfo); },
									null, "Serial Number", SomeEnum.LicOptions.Basic);
			new ElementDescription(equ, 0x06, "Version", "Product Info", "", delegate() { return this.OdLiveModule01WSoftVersion.Value.ToString(CompasStaticVars.TheCultureInfo); },
									null, "Software Revision", SomeEnum.LicOptions.Basic);

			new ElementDescription(equ, 0x0B, "Module Number", "Live Configuration", "", delegate() { return this._inverterAddress.ToString(CompasStaticVars.TheCultureInfo); }, null, "Module Address", SomeEnum.LicOptions.Basic);
			new ElementDescription(equ, 0x15, "AC Output Group", "Live Configuration", "", delegate() { return this.OdLiveModule01BPhaseNumber.Value.ToString(CompasStaticVars.TheCultureInfo); }, null, "Inverter module AC output group", SomeEnum.LicOptions.Basic);
			new ElementDescription(equ, 0x16, "AC Input Group", "Live Configuration", "", delegate() { return this.OdLiveModule01BGroupAC.Value.ToString(CompasStaticVars.TheCultureInfo); }, null, "Inverter module AC input group", SomeEnum.LicOptions.Basic);
			new ElementDescription(equ, 0x17, "DC Input Group", "Live Configuration", "", delegate() { return this.OdLiveModule01BGroupDC.Value.ToString(CompasStaticVars.TheCultureInfo); }, null, "Inverter module DC input group", SomeEnum.LicOptions.Basic);

		}

		/// <summary>
		/// Get the array of indexes of the active specific alarms
		/// </summary>
		public List<uint> ActiveAlarmIds
		{
			get
			{
				return _nodeT2S.InvertersArrayAlarmIdActive[this._inverterAddress - 1];
			}
		}

		/// <summary>
		/// Add a T2S alarm for the module
		/// </summary>
		public void AddT2SAlarm(uint alid, Equipment equ, T2SAlarm t2SAlarm, string group)
		{
			new ElementAlarm(equ, alid, t2SAlarm.StringId, group, t2SAlarm.SeverityType, t2SAlarm.SeverityLevel,
				delegate()
				{
					return this.ActiveAlarmIds.Contains(t2SAlarm.AlarmIndex);
				}, t2SAlarm.Help);
			if (!this.ManagedAlarmIds.Contains(t2SAlarm.AlarmIndex))
				this.ManagedAlarmIds.Add(t2SAlarm.AlarmIndex);
		}

		/// <summary>
		/// To add elements to ALARMS Menu
		/// </summary>
		public void AddToAlarmTable(Equipment equ)
		{
			AddT2SAlarm(0x22, equ, T2SAlarmDescriptions.Al34TempTooHigh, "General");

			AddT2SAlarm(0x53, equ, T2SAlarmDescriptions.Al83ManuallyOff, "General");
			AddT2SAlarm(0x65, equ, T2SAlarmDescriptions.Al01FanFailure, "General");
			AddT2SAlarms(0xA1, equ, new T2SAlarm[] { T2SAlarmDescriptions.Al161_VacInTooLow, T2SAlarmDescriptions.Al165_VacInTooLow, T2SAlarmDescriptions.Al179_VacInTooLow }, "Vac In Too Low", "AC IN", SomeEnum.SeverityType.Minor, 4, "");
			AddT2SAlarms(0xA2, equ, new T2SAlarm[] { T2SAlarmDescriptions.Al162_VacInTooHigh, T2SAlarmDescriptions.Al166_VacInTooHigh, T2SAlarmDescriptions.Al180_VacInTooHigh }, "Vac In Too High", "AC IN", SomeEnum.SeverityType.Minor, 4, "");
			AddT2SAlarms(0xC2, equ, new T2SAlarm[] { T2SAlarmDescriptions.Al194_VdcInTooLow, T2SAlarmDescriptions.Al202_VdcInTooLow, T2SAlarmDescriptions.Al203_VdcInTooLow, T2SAlarmDescriptions.Al210_VdcInTooLow }, "Vdc In Too Low", "DC IN", SomeEnum.SeverityType.Minor, 4, "");
			AddT2SAlarms(0xC3, equ, new T2SAlarm[] { T2SAlarmDescriptions.Al195_VdcInTooHigh, T2SAlarmDescriptions.Al204_VdcInTooHigh, T2SAlarmDescriptions.Al211_VdcInTooHigh }, "Vdc In Too High", "DC IN", SomeEnum.SeverityType.Minor, 4, "");

			this.SpecificAlarm = new ElementAlarm(equ, 0xFF, "Specific Alarm", SomeEnum.SeverityType.Major, 6, 0,
				delegate()
				{
					foreach (uint x in this.ActiveAlarmIds)
					if (!this.ManagedAlarmIds.Contains(x))
						return true;
					return false;
			}, "Specific manufacturer alarm.  Please contact your reseller");
			this.SpecificAlarm.Fixing = "Contact your reseller, and give him the alarm id (Data > Error List)";
		}

		public void AddT2SAlarms(uint alid, Equipment equ, T2SAlarm[] t2sAlarm, string name, string group, SomeEnum.SeverityType sevType, int seveLevel, string help)
		{
			new ElementAlarm(equ, alid, name, group, sevType, seveLevel,
				delegate()
				{
					foreach (T2SAlarm t2sa in t2sAlarm)
					if (this.ActiveAlarmIds.Contains(t2sa.AlarmIndex))
						return true;
					return false;
				}, help);
			foreach (T2SAlarm t2sa in t2sAlarm)
			{
				if (!this.ManagedAlarmIds.Contains(t2sa.AlarmIndex))
					this.ManagedAlarmIds.Add(t2sa.AlarmIndex);
			}
		}

		/// <summary>
		/// To add elements to CONFIGURATION Menu
		/// </summary>
		public void AddToConfigTable(Equipment equ)
		{
		}

		/// <summary>
		/// To add elements to CONTROL Menu
		/// </summary>
		public void AddToControlTable(Equipment equ)
		{
			new ElementControl(equ, 1, "Start Locate Inverter", "TSI Inverter", "",
				delegate(string a)
				{
					this.ActionLocate();
					return SomeEnum.SetValueCode.CommandExecuting;
				}, "Locate the inverter module.", false, null);
			new ElementControl(equ, 0x0B, "Turn On Module", "TSI Inverter", "",
				delegate(string a)
				{
					this.ActionSetOn();
					return SomeEnum.SetValueCode.CommandExecuting;
				}, "Turn on the inverter module.", false, null);
			new ElementControl(equ, 0x0C, "Turn Off Module", "TSI Inverter", "",
				delegate(string a)
				{
					this.ActionSetOff();
					return SomeEnum.SetValueCode.CommandExecuting;
				}, "Turn off the inverter module.", false, null);

			new ElementControl(equ, 0x15, "Modify AC Input Group", "TSI Inverter", "",
				delegate(string value)
				{
					uint valueUint = 0;
					if (SomeFunctions.TryParseAndWriteUInt(value, ref valueUint, 0, 8))
					{
						this._nodeT2S.OdLiveModule01WActionsTable[this._inverterAddress - 1, 2].Value = valueUint;
						return SomeEnum.SetValueCode.CommandExecuting;
					}
					return SomeEnum.SetValueCode.BadArgument;
				}, "Modify ...", true,
				delegate() { return this.OdLiveModule01BGroupAC.Value.ToString(CompasStaticVars.TheCultureInfo); });

			new ElementControl(equ, 0x16, "Modify DC Input Group", "TSI Inverter", "",
				delegate(string value)
				{
					uint valueUint = 0;
					if (SomeFunctions.TryParseAndWriteUInt(value, ref valueUint, 0, 8))
					{
						this._nodeT2S.OdLiveModule01WActionsTable[this._inverterAddress - 1, 3].Value = valueUint;
						return SomeEnum.SetValueCode.CommandExecuting;
					}
					return SomeEnum.SetValueCode.BadArgument;
				}, "Modify ...", true,
				delegate() { return this.OdLiveModule01BGroupDC.Value.ToString(CompasStaticVars.TheCultureInfo); });

			new ElementControl(equ, 0x17, "Modify AC Output Group", "TSI Inverter", "",
				delegate(string value)
				{
					uint valueUint = 0;
					if (SomeFunctions.TryParseAndWriteUInt(value, ref valueUint, 0, 8))
					{
						this._nodeT2S.OdLiveModule01WActionsTable[this._inverterAddress - 1, 1].Value = valueUint;
						return SomeEnum.SetValueCode.CommandExecuting;
					}
					return SomeEnum.SetValueCode.BadArgument;
				}, "Modify ...", true,
				delegate() { return this.OdLiveModule01BPhaseNumber.Value.ToString(CompasStaticVars.TheCultureInfo); });

			new ElementControl(equ, 0x1f, "Modify Inverter Id", "TSI Inverter", "",
				delegate(string value)
				{
					uint valueUint = 0;
					if (SomeFunctions.TryParseAndWriteUInt(value, ref valueUint, 0, 32))
					{
						this._nodeT2S.OdLiveModule01WActionsTable[this._inverterAddress - 1, 0].Value = valueUint;
						return SomeEnum.SetValueCode.CommandExecuting;
					}
					return SomeEnum.SetValueCode.BadArgument;
				}, "Modify ...", true,
				delegate() { return this._inverterAddress.ToString(CompasStaticVars.TheCultureInfo); });
		}


		public void ActionSetOn()
		{
			this._nodeT2S.OdLiveModule01WActionsTable[this._inverterAddress - 1, 4].Value = 0x01;
		}
		public void ActionSetOff()
		{
			this._nodeT2S.OdLiveModule01WActionsTable[this._inverterAddress - 1, 4].Value = 0x02;
		}
		public void ActionLocate()
		{
			this._nodeT2S.OdLiveModule01WActionsTable[this._inverterAddress - 1, 4].Value = 0x04;
		}
		public void ActionFanHasBeenReplaced()
		{
			this._nodeT2S.OdLiveModule01WActionsTable[this._inverterAddress - 1, 4].Value = 0x08;
		}
	}
}
