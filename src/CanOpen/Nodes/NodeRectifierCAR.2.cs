/*
 * Models a rectifier node on the CAN bus. A static test decides whether a discovered node is one.
 * The constructor picks a product model first, because that model decides which optional readings
 * exist, and then builds the node's object-dictionary entries. Both a two-byte status PDO and the
 * status entry feed MyState, which the alarm conditions read. The data elements read the live
 * entry values when they are queried, and the public commands write single entries straight to the
 * node.
 */
using Compas = ZalmeMex;
namespace ZalmeMex.CanOpen.Nodes
{
    using ZalmeMex.Elements;
    using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
    using static ZalmeMex.Elements.SomeEnum;
    using Unit = ZalmeMex.Elements.SomeEnum.Unit;
    using ZalmeMex.Equipments;
    using ZalmeMex.Models;
    using Compas.Inventory;
    using ZalmeMex.Monitoring;

    public class NodeRectifierCAR : CanOpenNode
    {
        /// <summary>
        /// Each NewRefresh of this entry, including those from the PDO handler, passes its value on
        /// to MyState.UpdateAll.
        /// </summary>
        public OdEntUInt OdCARStatus;
        public OdEntFloat OdVout;
        public OdEntFloat OdVprog;
        public OdEntFloat OdVin;
        public OdEntFloat OdIout;
        public OdEntFloat OdImax;
        public OdEntFloat OdPout;
        public OdEntFloat OdPmax;
        public OdEntFloat OdTamb;
        public OdEntFloat OdTmax;
        public OdEntUInt OdFanspeed;
        public OdEntFloat OdPrating;
        public OdEntFloat OdEnergy;
        public OdEntUInt OdServiceTime;
        public OdEntUInt OdThermalAging;
        /// <summary>
        /// These last three entries are built with an empty key and a refresh time of 0; they are
        /// written by the command methods and do not appear in AddToDataTable.
        /// </summary>
        public OdEntUInt OdClearshorterror;
        public OdEntUInt OdRemoteOffByCAN;
        public OdEntFloat OdOutputvoltageCAN;
        /// <summary>
        /// Shared between the status entry's callback, which updates it, and the alarm delegates,
        /// which read it each time they are evaluated.
        /// </summary>
        public CarStatus MyState = new CarStatus();
        public ElementData EdInputVoltage;
        public ElementData EdTemperature;
        public ElementData EdTemperatureMaxReached;
        public ElementData EdFanSpeed;
        public ElementData EdPowerRating;
        public ElementData EdServiceTime;
        public ElementData EdThermalAging;
        public ElementData EdConvertedEnergy;
        public ElementAlarm EaACHigh;
        public ElementAlarm EaShortError;
        public ElementAlarm EaFanError;
        public ElementAlarm EaDeratingError;
        public ElementAlarm EaACDerating;
        public ElementAlarm EaThermalDerating;
        public ElementAlarm EaBatteryTest;

        /// <summary>
        /// -1 marks that the input-voltage entry is absent, which happens only when the constructor
        /// chose the RectCXRF48300W model.
        /// </summary>
        public float InputVoltage { get { if (OdVin != null) { return OdVin.Value; } else { return -1; } } }

        /// <summary>
        /// Set by UpdateMyRectifierModel to the first product whose software matches SwInfo; stays
        /// null when none matches.
        /// </summary>
        public PellaNorRectifier MyProductRect;

        /// <summary>
        /// Accepts a node whose id is at most 100 when either its software matches a known
        /// rectifier product or it is a non-LSS node with known software and an id from 1 to 100.
        /// </summary>
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            // Ids above 100 are rejected before any product check.
            if (anode.MyNodeId > 100)
                return false;
            foreach (var pellaNorRectifier in PellaNors.ListProductRectifier)
            {
                if (anode.IsMatchingSoftwareOfProduct(pellaNorRectifier))
                    return true;
            }
            // Fallback for software that no product recognises; since ids above 100 are already
            // gone, the range test here only excludes ids below 1, such as 0.
            if (anode.NodeIsNotLss && anode.SwInfo != "unknown")
            {
                if (anode.MyNodeId >= 1 && anode.MyNodeId <= 100)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddToDataTable(Equipment equ)
        {
            // Each element takes ++rank, so the first one gets 11 and a skipped optional element
            // uses no rank: without Vin, Temperature gets 11 instead of 12.
            uint rank = 10;

            // The null test runs once, here; the delegate then reads InputVoltage and formats it
            // with one decimal.
            if (OdVin!=null)
            EdInputVoltage = new ElementData(equ, ++rank, "Input Voltage", "Input", "", Unit.Volt, delegate { return (InputVoltage.ToString("F1", CompasStaticVars.TheNumberFormat)); }, delegate { return (InputVoltage); }, false, "The rectifier AC Input voltage (For CAN capable rectifiers)", LicOptions.Asset);
            // Temperature, service time and thermal aging have no null test because the
            // constructor creates their entries for every product.
            EdTemperature = new ElementData(equ, ++rank, "Temperature", "General", "", Unit.DegreeCelcius, delegate { return (OdTamb.Value.ToString(CompasStaticVars.TheCultureInfo)); }, delegate { return (OdTamb.Value); }, false, "The rectifier temperature (For CAN capable rectifiers)", LicOptions.Asset);
            // The delegates test for null again, giving empty text or 0, although the element is
            // created only when the entry exists.
            if (OdFanspeed != null)
                EdFanSpeed = new ElementData(equ, ++rank, "Fan Speed", "General", "", Unit.Undefined, delegate { return (OdFanspeed != null ? OdFanspeed.Value.ToString(CompasStaticVars.TheCultureInfo) : ""); }, delegate { return (OdFanspeed != null ? OdFanspeed.Value : 0); }, false, "The rectifier FAN Speed in RPM. (For CAN capable rectifiers)", LicOptions.Asset);
            if (OdPrating != null)
                EdPowerRating = new ElementData(equ, ++rank, "Power Rating", "General", "", Unit.Watt, delegate { return (OdPrating.Value.ToString(CompasStaticVars.TheCultureInfo)); }, delegate { return (OdPrating.Value); }, false, "The rectifier power rating (For CAN capable rectifiers)", LicOptions.Asset);
            EdServiceTime = new ElementData(equ, ++rank, "Service Time", "General", "", Unit.second, delegate { return (OdServiceTime.Value.ToString(CompasStaticVars.TheCultureInfo)); }, delegate { return (OdServiceTime.Value); }, false, "The rectifier total service time, in second (For CAN capable rectifiers)", LicOptions.Asset);
            EdThermalAging = new ElementData(equ, ++rank, "Thermal Aging Time", "General", "", Unit.second, delegate { return (OdThermalAging.Value.ToString(CompasStaticVars.TheCultureInfo)); }, delegate { return (OdThermalAging.Value); }, false, "The rectifier thermal aging time, in second (For CAN capable rectifiers)", LicOptions.Asset);
            if (OdEnergy != null)
                EdConvertedEnergy = new ElementData(equ, ++rank, "Converted Energy", "General", "", Unit.kiloWatthour, delegate { return (OdEnergy.Value.ToString("F2", CompasStaticVars.TheNumberFormat)); }, delegate { return (OdEnergy.Value); }, false, "The total energy converted by the rectifier since the production. (For CAN capable rectifiers)", LicOptions.Asset);

            return;
        }

        public bool RectifierType(PellaNor ap)
        {
            return ap.SoftwareIsMatching(SwInfo);
        }
        
        public void AddToAlarmTable(Equipment equ)
        {
            // The first alarm gets rank 10 and Thermal Derating, the last one built, gets 15.
            uint rank = 9;
            // AC High, Derating Error and AC Derating are held off while MyState.ACError is set,
            // so with ACWarning and ACError both true, AC High stays off.
            EaACHigh = new ElementAlarm(equ, ++rank, "AC High", SeverityType.Minor, 0, 0, delegate { return MyState.ACWarning && !MyState.ACError; }, "The AC input in too high");
            EaShortError = new ElementAlarm(equ, ++rank, "Short Error", SeverityType.Major, 0, 0, delegate { return MyState.ShortError; }, "A short circuit is present on the bus");
            EaFanError = new ElementAlarm(equ, ++rank, "Fan Error", SeverityType.Major, 0, 0, delegate { return MyState.FanError; }, "The FAN is defect");
            EaDeratingError = new ElementAlarm(equ, ++rank, "Derating Error", SeverityType.Major, 0, 0, delegate { return MyState.DeratingError && !MyState.ACError; }, "The rectifier is in derating");
            EaACDerating = new ElementAlarm(equ, ++rank, "AC Derating", SeverityType.Major, 0, 0, delegate { return MyState.ACDerating && !MyState.ACError; }, "The rectifier is in AC derating");
            EaThermalDerating = new ElementAlarm(equ, ++rank, "Thermal Derating", SeverityType.Major, 0, 0, delegate { return MyState.ThermalDerating; }, "The rectifier is in thermal derating");
            return;
        }

        /// <summary>
        /// The first match wins; when no product matches, MyProductRect keeps its earlier value.
        /// </summary>
        public void UpdateMyRectifierModel()
        {
            foreach (PellaNorRectifier pellaNorRectifier in PellaNors.ListProductRectifier)
            {
                if (pellaNorRectifier.SoftwareIsMatching(SwInfo))
                {
                    MyProductRect = pellaNorRectifier;
                    return;
                }
            }
        }

        #region constructor

        public NodeRectifierCAR(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
            MyCanOpenNodeType = CanOpenNodeType.Rectifiers;
            // Set before any entry is built so that LinkWithCoNode also puts each entry into the
            // node's key map; entries built before this would be reachable only by index and
            // subindex.
            NodeFullyCreated = true;
            // Must run before the entries below, because the chosen model decides whether the Vin,
            // FanS, Prating and EN entries are created.
            UpdateMyRectifierModel();
            OdCARStatus = new OdEntUInt(this, "Status", 0x2000, 1, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            // Every refresh of the status entry decodes the whole word into MyState again, after
            // casting the raw value to int.
            OdCARStatus.OnRefreshedUintDelegate = delegate
                                                       {
                                                           MyState.UpdateAll((int) OdCARStatus.Value);
                                                       };
            OdVout = new OdEntFloat(this, "Vout", 0x2002, 1, 2, 60000, SomeDelegates.FloatDivideBy100FromUint16);
            // For RectCXRF48300W these four entries stay null, which AddToDataTable and
            // InputVoltage check for.
            if (MyProductRect != PellaNors.RectCXRF48300W) 
            {
                OdVin = new OdEntFloat(this, "Vin", 0x2002, 6, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
                OdFanspeed = new OdEntUInt(this, "FanS", 0x2002, 0x11, 2, 60000, SomeDelegates.OdUIntDelegateNothing);
                OdPrating = new OdEntFloat(this, "Prating", 0x2002, 0x12, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
                OdEnergy = new OdEntFloat(this, "EN", 0x2002, 0x13, 2, 120000, SomeDelegates.FloatDivideBy100FromUint16);
            }
            OdIout = new OdEntFloat(this, "Iout", 0x2002, 7, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
            OdImax = new OdEntFloat(this, "Imax", 0x2002, 9, 2, 60000, SomeDelegates.FloatDivideBy100FromUint16);
            OdPout = new OdEntFloat(this, "Pout", 0x2002, 10, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
            OdPmax = new OdEntFloat(this, "Pmax", 0x2002, 11, 2, 60000, SomeDelegates.FloatDivideBy10FromUint16);
            OdTamb = new OdEntFloat(this, "T1", 0x2002, 12, 2, 60000, SomeDelegates.FloatDivideBy100Less60FromUint16);
            OdServiceTime = new OdEntUInt(this, "ST", 0x2002, 0x14, 4, 120000, SomeDelegates.OdUIntDelegateNothing);
            OdThermalAging = new OdEntUInt(this, "TA", 0x2002, 0x15, 4, 120000, SomeDelegates.OdUIntDelegateNothing);
            // With an empty key, the entry's Key falls back to the hex of index and subindex:
            // 0x2008 with subindex 2 gives "200802".
            OdClearshorterror = new OdEntUInt(this, "", 0x2008, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            OdRemoteOffByCAN = new OdEntUInt(this, "", 0x2008, 3, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            OdOutputvoltageCAN = new OdEntFloat(this, "", 0x2020, 1, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);

            Tpdo1 = new TpdoEnt(this, 1, 0);
            Tpdo1.OnReceivedPDO = delegate(byte[] thedata, byte len)
                                {
                                    // The two data bytes are little-endian: bytes {0x34, 0x12}
                                    // give 0x1234 for NewRefresh, which marks the status valid and
                                    // runs the MyState callback; PDOs of any other length are
                                    // ignored.
                                    if (len == 2)
                                    {
                                        OdCARStatus.NewRefresh((uint) (thedata[1]*256 + thedata[0]));
                                    }
                                };
        }
        #endregion constructor

        public void ClearShortError()
        {
            // Goes through WriteDirectly, so unlike Write it does not clear the entry's Valid
            // flag.
            OdClearshorterror.WriteDirectly(1);
        }

        public void SetVoltage(float aVoltage)
        {
            // The voltage is sent in hundredths and the cast truncates: 54.5 gives 5450.
            var voltageToSend = (uint) (aVoltage*100);
            OdOutputvoltageCAN.WriteDirectly(voltageToSend);
        }

        public void SetRectiferRemoteOff(bool active)
        {
            if (active)
            {
                OdRemoteOffByCAN.WriteDirectly(0);
            }
            else
            {
                OdRemoteOffByCAN.WriteDirectly(1);
            }
        }
    }
}
