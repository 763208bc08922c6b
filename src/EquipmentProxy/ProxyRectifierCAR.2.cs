/*
 * Presents one rectifier of a DC system as monitored equipment, taking its values from a linked
 * CAN node when one is present and answering, and otherwise from analog flags and DC system
 * values. The description, alarm, data and config tables are rebuilt at construction and on every
 * link or unlink of a CAN node. The alarm and data entries hold delegates that read properties
 * such as ACFail, RemoteOff and OutputPower, so the source chosen through CanIsOk is decided each
 * time a value is read. RefreshSlow recomputes the phase and, when remote control does not go
 * through analog, sends the DC system's remote off decision to the CAN node.
 */
#region using directives
using System;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;
using System.Windows.Forms;
#endregion

namespace ZalmeMex.EquipmentProxy
{
  public class ProxyRectifierCAR : ProxyEquipment
  {
    #region public var
    /// <summary>
    /// Filled from the linked node's product by UpdateMyRectifierModel; it stays null without a
    /// node or product, and unlinking leaves it as it was.
    /// </summary>
    public RectifierModel myRectifierModel = null;

    // alarms
    public ElementAlarm EaACFail;
    public ElementAlarm EaDCFail;
    public ElementAlarm EaTempError;
    public ElementAlarm EaRemoteOff;
    public ElementAlarm EaCommError;

    /// <summary>
    /// Recomputed by GetPhase on every RefreshSlow.
    /// </summary>
    public uint PhaseNumber;
    /// <summary>
    /// Set back to false on construction, link and unlink, so an analog AC failure does not outlast
    /// a change of source.
    /// </summary>
    public bool AnalogACFail = false;
    /// <summary>
    /// Cleared only by LinkWithCANNodeRectifier; it feeds DCFail.
    /// </summary>
    public bool AnalogDCFail;
    public bool AnalogOvt;
    public bool AnalogRemoteoff;

    public bool AnalogPresent;
    /// <summary>
    /// Used as OutputCurrent only while no working CAN node is linked.
    /// </summary>
    public float AnalogCurrent;

    // CAN Node Rectifier - Extension
    public NodeRectifierCAR MyCANRectifier;

    /// <summary>
    /// Its Id drives the phase and the remote off and declared rectifier lookups, and ProxyDcCAR is
    /// reached through it.
    /// </summary>
    public Rectifier Rect;
    #endregion

    #region InitTables
    /// <summary>
    /// Product entries exist only while a node is linked. Unlink sets the node to null and then
    /// rebuilds this table, so no delegate is left reading a missing node.
    /// </summary>
    public override void InitTableDescription()
    {
      TableDescription.Clear();
      if (MyCANRectifier != null)
      {
        new ElementDescription(this.BindedEqu, 1, "Product Name", "Product Info", "", delegate { return this.MyCANRectifier.ProductName; }, null, "The rectifier product name (With CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
        new ElementDescription(this.BindedEqu, 2, "Hardware Reference", "Product Info", "", delegate { return this.MyCANRectifier.HwInfo; }, null, "The rectifier hardware reference. This corresponds to the Mitra 12NC (With CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
        new ElementDescription(this.BindedEqu, 3, "Hardware Revision", "Product Info", "", delegate { return this.MyCANRectifier.HWRev; }, null, "The rectifier hardware revision. (With CAN capable Rectifiers)", SomeEnum.LicOptions.Asset);
        new ElementDescription(this.BindedEqu, 4, "Software Reference", "Product Info", "", delegate { return this.MyCANRectifier.SwInfo; }, null, "The rectifier software reference. This corresponds to the Mitra 12NC (With CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
        new ElementDescription(this.BindedEqu, 6, "Serial Number", "Product Info", "", delegate { return this.MyCANRectifier.SerialNumber; }, null, "The rectifier serial number - Wb (With CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
        new ElementDescription(this.BindedEqu, 8, "Manufacturing Date", "Product Info", "", delegate { return this.MyCANRectifier.MfgDate; }, null, "The rectifier production date (With CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
        new ElementDescription(this.BindedEqu, 21, "CAN Node Id", "CAN Bus", "", delegate { return this.MyCANRectifier.MyNodeId.ToString(CompasStaticVars.TheCultureInfo); }, null, "The CAN Bus Node ID", SomeEnum.LicOptions.Basic);
      }
    }
    /// <summary>
    /// The five alarms are created only on the first call, so relinking keeps the same alarm
    /// objects. The CAN node's own alarms (ids 10 to 15) are taken out on every call, so none
    /// stays from a node no longer linked, and added again while a node is linked.
    /// </summary>
    public override void InitTableAlarm()
    {
      if (EaACFail == null)
      {
        this.EaACFail = new ElementAlarm(this.BindedEqu, 1, "AC Failure", SomeEnum.SeverityType.Major, 0, 0,
          delegate { return ACFail; },
          "The rectifier is in AC Failure."
        );
        EaACFail.Fixing = "Check rectifier or AC IN";

        this.EaDCFail = new ElementAlarm(this.BindedEqu, 2, "DC Failure", SomeEnum.SeverityType.Major, 0, 0,
          delegate { return DCFail; },
          "The rectifier must be replaced because of a DC Failure."
        );
        EaDCFail.Fixing = "Check rectifier";
        this.EaTempError = new ElementAlarm(this.BindedEqu, 3, "Over Temperature", SomeEnum.SeverityType.Major, 0, 0,
          delegate { return OVT; },
          "The rectifier is too warm."
        );
        EaTempError.Fixing = "Check rectifier temperature";

        this.EaRemoteOff = new ElementAlarm(this.BindedEqu, 4, "Remote Off", SomeEnum.SeverityType.Minor, 0, 0,
          delegate { return RemoteOff; },
          "The rectifier is in remote off."
        );
        this.EaRemoteOff.Fixing = "Check rectifier";

        this.EaCommError = new ElementAlarm(this.BindedEqu, 7, "Communication Error", SomeEnum.SeverityType.Minor, 0, 0,
          delegate { return RectCommsLost; },
          "The Communication With the rectifier has been lost."
        );
        EaCommError.Fixing = "Check rectifier communication, or replace it";
      }
      for (uint id = 10; id <= 15; id++) TableAlarm.RemoveIfExist(id);
      if (MyCANRectifier != null)
      {
        MyCANRectifier.AddToAlarmTable(BindedEqu);
      }
    }
    /// <summary>
    /// False without a node, so a rectifier with no CAN node never raises the communication alarm;
    /// true only when a linked node is not available.
    /// </summary>
    public bool RectCommsLost => (MyCANRectifier == null) ? false : !MyCANRectifier.IsAvailable;

    /// <summary>
    /// The five output entries are always present and take their values from CAN or analog sources
    /// each time they are read; extra CAN entries are added while a node is linked.
    /// </summary>
    public override void InitTableData()
    {
      TableData.Clear();
      new ElementData(this.BindedEqu, 1, "Output Current", "Output", "", SomeEnum.Unit.Ampere, delegate { return this.OutputCurrent.ToString("F1", CompasStaticVars.TheNumberFormat); }, delegate { return this.OutputCurrent; }, false, "The current delivered by the rectifier");
      new ElementData(this.BindedEqu, 2, "Output Power", "Output", "", SomeEnum.Unit.Watt, delegate { return this.OutputPower.ToString("F1", CompasStaticVars.TheNumberFormat); }, delegate { return this.OutputPower; }, false, "The power delivered by the rectifier");
      new ElementData(this.BindedEqu, 3, "Output Voltage", "Output", "", SomeEnum.Unit.Volt, delegate { return this.OutputVoltage.ToString("F1", CompasStaticVars.TheNumberFormat); }, delegate { return this.OutputVoltage; }, false, "The output voltage of the rectifier");
      new ElementData(this.BindedEqu, 4, "Output Current Max", "Output", "", SomeEnum.Unit.Ampere, delegate { return this.OutputCurrentMax.ToString("F1", CompasStaticVars.TheNumberFormat); }, delegate { return this.OutputCurrentMax; }, false, "The maximal current deliverable by the rectifier. This takes into account the derating for CAN capable rectifiers.");
      new ElementData(this.BindedEqu, 5, "Output Power Max", "Output", "", SomeEnum.Unit.Watt, delegate { return this.OutputPowerMax.ToString("F1", CompasStaticVars.TheNumberFormat); }, delegate { return this.OutputPowerMax; }, false, "The maximal power deliverable by the rectifier. This takes into account the derating for CAN capable rectifiers.");
      if (MyCANRectifier != null)
      {
        MyCANRectifier.AddToDataTable(BindedEqu);
      }
    }
    public override void InitTableConfig()
    {
      TableConfig.Clear();
    }

    public override void InitTableControl()
    {
      TableControl.Clear();
    }
    #endregion

    #region Global Functions
    // accessors facilitant la gestion de l'alarme
    public bool CanIsOk => (MyCANRectifier != null) && MyCANRectifier.IsAvailable;
    /// <summary>
    /// Masked by AC failure and remote off: a rectifier with no AC input (analog DC flag also set)
    /// shows AC Failure only, not DC Failure.
    /// </summary>
    public bool DCFail => AnalogDCFail && !ACFail && !RemoteOff;
    public bool OVT => AnalogOvt && !ACFail;
    /// <summary>
    /// A rectifier listed as declared whose CAN node is missing or unavailable counts as in AC
    /// failure even with the analog flag clear.
    /// </summary>
    public bool ACFail
    {
      get
      {
        if (AnalogACFail) return true;
        if (ProxyDcCAR.ListRectifierDeclared.Contains(Rect.Id) && (!CanIsOk)) return true;
        return false;
      }
    }
    public bool RemoteOff
    {
      get
      {
        // With this master type only the CAN state counts, and the result is false while CAN is
        // not working; otherwise the analog flag or the automatic or forced off lists decide.
        if (ProxyDcCAR.MCUMasterType(PellaNors.MCU3048M6))
        {
          if (!CanIsOk) return false;
          return MyCANRectifier.MyState.RemoteOff|| MyCANRectifier.MyState.CANOff;
        }
        else
          return AnalogRemoteoff || ProxyDcCAR.ListAutomaticRectifierOffId.Contains(Rect.Id) || ProxyDcCAR.ListForcedRectifierOffId.Contains(Rect.Id);
      }
    }

    /// <summary>
    /// Without a working CAN node the voltage is the DC system's common output voltage, the same
    /// for every rectifier.
    /// </summary>
    public float OutputVoltage => CanIsOk ? MyCANRectifier.OdVout.Value : ProxyDcCAR.TheOutput.Voltage;
    public float OutputCurrent => CanIsOk ? MyCANRectifier.OdIout.Value : AnalogCurrent;
    /// <summary>
    /// The analog fallback multiplies the two values above: 54 V and 20 A give 1080 W.
    /// </summary>
    public float OutputPower => CanIsOk ? MyCANRectifier.OdPout.Value : (OutputVoltage * OutputCurrent);

    /// <summary>
    /// With CAN the node's limit is used. Otherwise the power limit is divided by the voltage and
    /// capped at the model's MaxCurrent: 2000 W at 50 V gives 40 A, returned as 35 A if MaxCurrent
    /// is 35.
    /// </summary>
    public float OutputCurrentMax
    {
      get
      {
        if (CanIsOk)
          return MyCANRectifier.OdImax.Value;
        // A zero voltage makes this infinity, which the model cap brings down when a model exists,
        // or NaN when the power limit is also 0.
        float crect = this.OutputPowerMax / this.OutputVoltage;
        if (ProxyDcCAR.TheRectifierModel != null)
        {
          if (crect > ProxyDcCAR.TheRectifierModel.MaxCurrent)
            return ProxyDcCAR.TheRectifierModel.MaxCurrent;
          return crect;
        }
        return crect;

      }
    }
    /// <summary>
    /// Without CAN the limit is the model's nominal power, or 0 when there is a DC failure or no
    /// model is set.
    /// </summary>
    public float OutputPowerMax => CanIsOk ? MyCANRectifier.OdPmax.Value
      : ((ProxyDcCAR != null) && !DCFail && (ProxyDcCAR.TheRectifierModel != null)
       ? ProxyDcCAR.TheRectifierModel.NominalPower : 0);


    // Get the value of Input Voltage ACIN/L1L2L3
    public float ACInputVoltage => (CanIsOk && (MyCANRectifier.OdVin != null)) ? MyCANRectifier.OdVin.Value : -1;
    /// <summary>
    /// Resolved through Rect on every access rather than stored.
    /// </summary>
    public ProxyDCSystemCAR ProxyDcCAR => Rect.MyDCSystem.ProxyDCSystemCar;
    #endregion

    #region Constructor
    /// <summary>
    /// Marks the equipment present and allowed to be removed when absent, then builds the tables as
    /// analog since no node is linked yet.
    /// </summary>
    public ProxyRectifierCAR(Rectifier rect) : base(rect)
    {
      this.Rect = rect;
      this.Rect.Present = true;
      this.Rect.AutoRemoveIfAbsent = true;
      this.InitAsAnalog();
    }
    /// <summary>
    /// Picks phase 1 to 3 from the rack size (NumberRectMaxByRack) and the rectifier Id; any rack
    /// size other than 6, 4 or 3 gives phase 1.
    /// </summary>
    private uint GetPhase()
    {
      uint rtypeordertype = ProxyDcCAR.NumberRectMaxByRack;
      switch (rtypeordertype)
      {
        case 6:
          if (ProxyDcCAR.MCUMasterType(PellaNors.MCU0948M4))
          {
            if ((Rect.Id == 1) || (Rect.Id == 4)) return 1;
            if ((Rect.Id == 2) || (Rect.Id == 5)) return 2;
            if ((Rect.Id == 3) || (Rect.Id == 6)) return 3;
            else return 1;

          }
          else
          {
            // Pairs of consecutive ids share a phase: Id 7 (7 % 6 = 1) gives phase 1, Id 4 gives
            // phase 2, Id 12 (remainder 0) gives phase 3.
            if ((Rect.Id % 6 == 1) || (Rect.Id % 6 == 2)) return 1;
            else if ((Rect.Id % 6 == 3) || (Rect.Id % 6 == 4)) return 2;
            else return 3;
          }
        // Id 1 gives phase 1 and Id 2 gives phase 2; both remainder 3 and remainder 0 give phase
        // 3, so Id 4 is phase 3.
        case 4:
          if (Rect.Id % 4 == 1) return 1;
          else if (Rect.Id % 4 == 2) return 2;
          else return 3;
        case 3:
          if (Rect.Id % 3 == 1) return 1;
          else if (Rect.Id % 3 == 2) return 2;
          else return 3;
      }
      return 1;


    }
    #endregion

    #region Configurator Methods
    /// <summary>
    /// Points the node back at this rectifier and clears both analog failure flags, then rebuilds
    /// the tables with the node's entries and takes its rectifier model.
    /// </summary>
    public void LinkWithCANNodeRectifier(NodeRectifierCAR nodeCAR)
    {
      MyCANRectifier = nodeCAR;
      MyCANRectifier.EquipmentSimpleLink = Rect;
      AnalogACFail = false;
      AnalogDCFail = false;
      InitTableDescription();
      InitTableAlarm();
      InitTableData();
      InitTableConfig();
      this.UpdateMyRectifierModel();
    }
    public void UpdateMyRectifierModel()
    {
      if (MyCANRectifier != null)
        if (MyCANRectifier.MyProductRect != null)
          this.myRectifierModel = MyCANRectifier.MyProductRect.rectModel;
    }
    public void InitAsAnalog()
    {
      AnalogACFail = false;
      InitTableDescription();
      InitTableAlarm();
      InitTableData();
      InitTableConfig();
    }
    /// <summary>
    /// The argument is not read; whichever node is linked is dropped and the tables are rebuilt as
    /// analog.
    /// </summary>
    public void UnlinkWithCANNodeRectifier(NodeRectifierCAR nodeCAR)
    {
      MyCANRectifier = null;
      AnalogACFail = false;
      InitTableDescription();
      InitTableAlarm();
      InitTableData();
      InitTableConfig();
    }
    #endregion

    #region Refresh slow
    public override void RefreshSlow()
    {
      PhaseNumber = GetPhase();
      if (MyCANRectifier != null)
      {
        var v = MyCANRectifier.IsAvailable;
      }
      // When remote control does not go through analog, the DC system's decision for this Id is
      // copied to the linked CAN node.
      if (!ProxyDcCAR.ManageRemoteWithAnalog)
      {
        if (MyCANRectifier != null)
        {
          bool b = ProxyDcCAR.RectifierWithIdMustBeRemoteOff(Rect.Id);
          // A command is sent only when the node's CANOff state differs from the decision, not on
          // every refresh.
          if (MyCANRectifier.MyState.CANOff != b)
            MyCANRectifier.SetRectiferRemoteOff(b);
        }
      }
    }

    #endregion

  }
}
