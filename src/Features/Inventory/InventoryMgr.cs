/*
 * Keeps the program's list of physical devices and ties each one to the equipment model of the
 * site. At start-up the saved XML inventory is read into DevicesInfoSaved, and one integration
 * pass runs. A scheduled refresh then starts CANopen inventories on request and keeps integrating
 * devices that have no equipment link yet, within a per-pass time budget. The same class writes
 * the device tables back to the XML file. It also creates or finds the site's equipment objects on
 * demand, converts between full and short equipment paths, and serves text views of the inventory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalmeMex.CStr;
using ZalmeMex.Devices.Can.Dpc;
using ZalmeMex.Devices.Usb;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Usb;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.Xml;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.Inventory
{
  public class InventoryMgr : CompasFeature, IGenerateContent
  {
    /// <summary>
    /// Static flag that the class holds but never reads or writes itself.
    /// </summary>
    public static bool UsePersistentInventoryDefault;
    public override string FeatureDescription()
    {
      return "Central management of all the physical devices and equipments/systems";
    }

    /// <summary>
    /// Element names used by AddInventoryElement and AddXmlOfDevices when writing the inventory
    /// XML. The loader searches for each device info type's Prefix instead of these names.
    /// </summary>
    public static class XmlInventoryTags
    {
      public static readonly string Inventory;
      public static readonly string Devices;
      public static readonly string CanTable;
      public static readonly string Rs485Table;
      public static readonly string EthernetTable;
      public static readonly string UsbTable;
      public static readonly string VirtualTable;

      static XmlInventoryTags()
      {
        Inventory = "inventory";
        Devices = "devices";
        CanTable = "can_table";
        Rs485Table = "rs485_table";
        EthernetTable = "ethernet_table";
        UsbTable = "usb_table";
        VirtualTable = "virtual_table";
      }
    }

    /// <summary>
    /// Guards _lastTypedUids so that reading, incrementing and storing an index happen as one step.
    /// </summary>
    private readonly object _lockObj;
    /// <summary>
    /// Highest device index handed out or seen so far, keyed by device type prefix.
    /// </summary>
    private readonly Dictionary<string, uint> _lastTypedUids;
    private readonly CollectionDevices _devices;
    /// <summary>
    /// Device infos read from the inventory file by LoadInventory, kept apart from the live device
    /// collection.
    /// </summary>
    public readonly CollectionDeviceInfo DevicesInfoSaved;
    /// <summary>
    /// Requests read by ManageInventory on its next scheduled pass, which clears them once acted
    /// on.
    /// </summary>
    public bool MustStartNewInventory;
    public bool MustStartLssInventory;
    internal bool SystemNodeDefinitionHasChanged;
    public readonly SystemDefinition MySystemDefinition;
    public OneWireController OneWireController;
    public DpcSystem MyDpcSystem;
    public int LastExecutionSiteRefreshSlow;
    public bool LicensingIssue;
    /// <summary>
    /// Counts calls to ManageUnlinkedDevices and appears as "gcnt" in the integration log line.
    /// </summary>
    private uint _manageUnlinkedCounter;
    /// <summary>
    /// Returns a new array built from the device list, so a caller can enumerate it while devices
    /// are added or removed.
    /// </summary>
    public IDevice[] AllDevicesCopy
    {
      get
      {
        return _devices.List.ToArray();
      }
    }

    public List<DeviceChangeHandler> DeviceChangedHandlers = new List<DeviceChangeHandler>();
    public delegate void DeviceChangeHandler();
    public List<OnInventorySaved> OnInventorySaveds = new List<OnInventorySaved>();
    public delegate void OnInventorySaved();
    /// <summary>
    /// Reflects the configuration entry that BindCf90 attaches to _persistentInventory.
    /// </summary>
    public bool UsePersistentInventory
    {
      get { return _persistentInventory.Value; }
    }

    private EntBoolCf _persistentInventory;

    private void RefreshPersistence()
    {
    }

    private void InitDpcSystem()
    {
      MyDpcSystem = new DpcSystem(CompasGlobalsLink);
    }

    /// <summary>
    /// The saved inventory is loaded before the first integration pass, so that pass can see the
    /// saved device infos. The first pass ignores device availability. Later passes run from
    /// ManageInventory through the scheduler, registered with a period argument of 1000.
    /// </summary>
    protected override void InitFeature()
    {
      CompasGlobals.LogMgr.Logger.NoticeAccurate("Loading Inventory and create site");
      LoadInventory();
      PlatformMgr.OsPlatformInterface.ProcessEnvironmentChecks(CompasGlobals);
      CompasGlobals.LogMgr.Logger.NoticeAccurate("Managing Unlinked Nodes");
      ManageUnlinkedDevices(false);
      CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Refresh Inventory", ManageInventory, 1000);
  
    }

    public IDevice GetIDeviceByKeyString(string key)
    {
      return _devices.FindeIDevice(key);
    }

    public bool HaveDeviceWithKey(IStrPtr key)
    {
      return _devices.Contains(key);
    }

    /// <summary>
    /// Every add is logged with the device's runtime type and summary, then all
    /// DeviceChangedHandlers are notified.
    /// </summary>
    public void AddDev(IDevice dev)
    {
      Logger.NoticeAccurate("AddDev: [" + dev.GetType() + "] " + dev.Info.ToStringSummary());
      _devices.AddDev(dev);
      RaiseDeviceChanged();
      
    }

    /// <summary>
    /// Removal failures are logged and not rethrown. Handlers are then not notified and the refresh
    /// counter is not recorded. On success, the site's slow-refresh execution counter is stored in
    /// LastExecutionSiteRefreshSlow.
    /// </summary>
    public void RemoveDev(IDevice removedDevice, string reason)
    {
      Logger.Notice("RemDev: [" + removedDevice.GetType() + "] " + removedDevice.Info.ToStringSummary() + " Function: " + reason);
      try
      {
        _devices.RemoveDev(removedDevice);
        LastExecutionSiteRefreshSlow = CompasGlobals.SiteMgr.GetRefreshSlowExecutionCounter();
        RaiseDeviceChanged();
      }
      catch (Exception ex)
      {
        Logger.Exception(ex);
      }
    }

    /// <summary>
    /// Each handler runs in its own try block, so an exception in one handler is logged and the
    /// rest still run.
    /// </summary>
    private void RaiseDeviceChanged()
    {
      foreach (var deviceChangedHandler in DeviceChangedHandlers)
      {
        try
        {
          deviceChangedHandler();
        }
        catch (Exception ex)
        {
          CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
        }
      }
    }

    /// <summary>
    /// Runs one integration pass over devices that are not yet linked to equipment. When
    /// checkForAvailable is true, devices reporting not available are skipped. A pass stops early
    /// in two cases: the site must first remove equipment, or more than 50 has elapsed on the
    /// cached tick count since the pass began. Devices that were not reached are picked up by the
    /// next scheduled call.
    /// </summary>
    private void ManageUnlinkedDevices(bool checkForAvailable)
    {
      var licError = false;
      _manageUnlinkedCounter++;
      TimeMgr.RefreshCachedEnvironment();
      var glCreatedDone = TimeMgr.CachedTickCount;
      try
      {
        // Device integration waits for CAN initialisation, unless the platform is virtual or has
        // no physical CAN drivers.
        if (PlatformMgr.CompasIsVirtual || PlatformMgr.OsPlatformInterface.CanDriversPhy.Count == 0 || CompasGlobalsLink.CanMgr.InitDone)
        {
          IDevice[] devicesCopy;

          // A snapshot is taken under the lock so integration runs without holding it. Entries
          // with the "Equ" type prefix and already-linked devices are excluded.
          lock (_devices)
          {
            devicesCopy = _devices.List.FindAll(x => x.Info.TypePrefix != "Equ" && x.EquipmentSimpleLink == null).ToArray();
          }
          var count = 0; 
          foreach (var dev in devicesCopy)
          {          
            // Checked again because a device can gain a link after the snapshot was taken.
            if (dev.EquipmentSimpleLink != null) continue;          
            if (!dev.IsAvailable && checkForAvailable)
            {              
              continue;
            }
            // This return skips the OneWire and DPC steps and leaves LicensingIssue unchanged
            // until a later pass finishes.
            if (CompasGlobals.SiteMgr.SomeEquipmentMustBeRemovedBeforeAddingNew)
            {
              Logger.Notice("Waiting for Site Equipments cleaning");
              return;
            }
            var mySite = dev as IManageMyIntegration;
            if (mySite == null)
            {
              continue;
            }
            // The error is logged only when the previous finished pass had no licensing issue,
            // which keeps the log from repeating every pass. The flag is updated at the end of
            // each pass.
            if (!CompasGlobals.MyLicense.HasOption(mySite.RequiredLicence()))
            {
              licError = true;
              if (!LicensingIssue)
              {
                Logger.Error("No License for " + mySite);
              }
              continue;
            }
            count++;
            TimeMgr.RefreshCachedEnvironment();
            var cr = TimeMgr.CachedTickCount;
            var st = mySite.TryToIntegrateInSite(CompasGlobals.InventoryMgr);
            if (!st) continue;
            TimeMgr.RefreshCachedEnvironment();
            var dur = TimeMgr.TimeMsSinceTick(cr);
            Logger.Notice("[" + dev.Info.Key.Str + "] " + dev.GetType() + " is now integrated in site (" + dur +
                          "ms, cnt=" + count + ", gcnt=" + _manageUnlinkedCounter + ")");
            if (dev.EquipmentSimpleLink != null)
              dev.EquipmentSimpleLink.CorrectEventsStringPtrs();
            // The time budget is measured from glCreatedDone, captured at the start of the pass.
            // It is not measured per device.
            if (TimeMgr.CachedTimeIsUp(glCreatedDone, 50))
            {
              LicensingIssue = licError;
              return;
            }
          }
        }
        
        // The OneWire controller and the DPC system are integrated separately from the device
        // list, on every pass that gets this far.
        if (OneWireController != null)
        {
          if (OneWireController.EquipmentSimpleLink == null)
          {
            OneWireController.TryToIntegrateInSite(this);
          }
        }
        if (MyDpcSystem != null)
        {
          if (MyDpcSystem.Discovered)
          {
            if (MyDpcSystem.EquipmentSimpleLink == null)
            {
              // A DC system proxy is bound only once DPC discovery has found at least one
              // rectifier or MPPT. DC system 1 of energy system 1 is used, and it is bound only if
              // it has no proxy yet.
              if (MyDpcSystem.DicoDpcRect.Count>0 || MyDpcSystem.DicoDpcMppt.Count>0)
              {
                var ds =DcSystem.CreateOrGetFromDeviceInventory(CompasGlobals,CompasGlobals.Site.EnergySystem1,1);
                if (ds.Proxy == null)
                {
                  CompasGlobals.LogMgr.Logger.Notice("Creating DPC DC Proxy");
                  ProxyDcSystemRectDpc.BindWithDcSystem(ds, MyDpcSystem);
                }
              }
            }
          }
        }
        LicensingIssue = licError;
      }
      catch (Exception ex)
      {
          CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
      }
    }


    /// <summary>
    /// Set by a load that finds the file, and by a successful save. ManageInventory uses it to
    /// decide whether unavailable devices may still be integrated.
    /// </summary>
    public bool XmlInventoryLoaded { get; private set; }

    /// <summary>
    /// Returns false only when reading throws. In both cases the site's default setup step runs
    /// afterwards. Records that fail their own LoadSpecificInfoFromXmlNode are skipped, and the
    /// other records still load.
    /// </summary>
    public bool LoadInventory()
    {
      var dicoShortName = EquStdInfo.GetDictionnaryOfShortName();
      var fileName = CompasGlobals.FileMgr.GetFullPathUser("\\inventory.xml");
      try
      {
        if (File.Exists(fileName))
        {
          var settings = new System.Xml.XmlReaderSettings();
          // Fragment conformance lets the reader accept a file with more than one top-level
          // element.
          settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
          settings.IgnoreWhitespace = true;
          settings.IgnoreComments = true;
          settings.CloseInput = true;

          // Set before parsing, so the flag stays true even if parsing later throws.
          XmlInventoryLoaded = true;
          // The file is opened three times, once per device info type. ReadToFollowing only moves
          // forward, so one pass collects every element with one prefix wherever it appears.
          using (var reader = System.Xml.XmlReader.Create(fileName, settings))
          {
            while (reader.ReadToFollowing(DeviceInfoCanNode.Prefix))
            {
              var deviceInfo = new DeviceInfoCanNode();
              var suc = deviceInfo.LoadSpecificInfoFromXmlNode(reader);
              if (!suc) continue;
              DevicesInfoSaved.Add(deviceInfo);
            }
          }

          using (var reader = System.Xml.XmlReader.Create(fileName, settings))
          {
            while (reader.ReadToFollowing(DeviceInfoEth.Prefix))
            {
              var deviceInfo = new DeviceInfoEth();
              var suc = deviceInfo.LoadSpecificInfoFromXmlNode(reader);
              if (!suc) continue;
              // Ethernet entries also get their equipment path stored in short form. If the path
              // cannot be converted, an empty string is stored.
              deviceInfo.LinkedEquExtraInfo = ConvertFullPathToShortPath(deviceInfo.EquPath, dicoShortName);
              DevicesInfoSaved.Add(deviceInfo);
            }
          }

          using (var reader = System.Xml.XmlReader.Create(fileName, settings))
          {
            while (reader.ReadToFollowing(DeviceInfoRs485.Prefix))
            {
              var deviceInfo = new DeviceInfoRs485();
              var suc = deviceInfo.LoadSpecificInfoFromXmlNode(reader);
              if (!suc) continue;
              DevicesInfoSaved.Add(deviceInfo);
            }
          }
        }
        CompasGlobals.SiteMgr.InitDefaultIfNoInventory();
        return true;
      }
      catch (Exception ex)
      {
         CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
         CompasGlobals.SiteMgr.InitDefaultIfNoInventory();
        return false;
      }
    }

    /// <summary>
    /// Only raises the stored value, never lowers it. With 5 stored, setting 3 keeps 5 and setting
    /// 7 stores 7.
    /// </summary>
    private void SetTypedUid(string typedType, uint id)
    {
      lock (_lockObj)
      {
        if (_lastTypedUids.ContainsKey(typedType))
        {
          if (_lastTypedUids[typedType] < id)
          {
            _lastTypedUids[typedType] = id;
          }
        }
        else
        {
          _lastTypedUids.Add(typedType, id);
        }
      }
    }

    /// <summary>
    /// Hands out the next index for a type prefix. It starts at 1 for a prefix with no entry. For
    /// example, after SetTypedUid stored 7, the next call returns 8.
    /// </summary>
    public uint GetTypedUid(string typedType)
    {
      uint uid;
      lock (_lockObj)
      {
        if (_lastTypedUids.ContainsKey(typedType))
        {
          _lastTypedUids[typedType] = _lastTypedUids[typedType] + 1;
        }
        else
        {
          _lastTypedUids.Add(typedType, 1);
        }
        uid = _lastTypedUids[typedType];
      }
      return uid;
    }

    /// <summary>
    /// An Index of 0 means none has been assigned, so a fresh one is taken. A non-zero index is
    /// kept and recorded, so later fresh indices for that prefix come after it.
    /// </summary>
    public void AssignDeviceIndex(DeviceInfo deviceInfo)
    {
      if (deviceInfo.Index == 0)
      {
        deviceInfo.Index = GetTypedUid(deviceInfo.TypePrefix);
      }
      else
      {
        SetTypedUid(deviceInfo.TypePrefix, deviceInfo.Index);
      }
    }

    public void GetTypedUid(IDevice device)
    {
      AssignDeviceIndex(device.Info);
    }

    /// <summary>
    /// A device whose key is already in the collection is removed first, so the new device replaces
    /// it. Devices whose type prefix starts with "EMU" are never added, even when an older entry
    /// with the same key was just removed.
    /// </summary>
    public void ManageNewDevice(IDevice device)
    {
      if (device == null) return;
      lock (_devices)
      {
        if (_devices.Contains(device.Info.Key))
        {
          RemoveDev(device,"Removing as exists in _devices");
        }
        if (!device.Info.TypePrefix.StartsWith("EMU", StringComparison.InvariantCulture))
          AddDev(device);
      }
    }

    /// <summary>
    /// A new inventory takes precedence over an LSS inventory and clears both requests. Neither
    /// starts before the site tables are initialised, and a pending request waits for a later pass.
    /// Unavailable devices are skipped only when no XML inventory has been loaded or saved.
    /// </summary>
    private void ManageInventory()
    {
      if (CompasGlobals.Site.InitTablesDone)
      {
        if (MustStartNewInventory)
        {
          MustStartNewInventory = false;
          MustStartLssInventory = false;
          CompasGlobals.CanOpenMgr.StartNewInventory();
        }
        else if (MustStartLssInventory)
        {
          MustStartLssInventory = false;
          CompasGlobals.CanOpenMgr.StartLssInventory();
        }
      }
      CompasGlobals.CanOpenMgr.CheckDicoCanOpenNodeToAssign();
      ManageUnlinkedDevices(XmlInventoryLoaded ? false: true);
    }

    /// <summary>
    /// The equipment is removed from the device collection before its elements are unlinked.
    /// </summary>
    public void NotifyInventoryOfEquipmentRemoval(Equipment equ)
    {
      if (equ == null) return;
      RemoveDev(equ,"InventoryEquRemoval");
      equ.UnlinkAllElements();
    }

    /// <summary>
    /// The interface status is added only when requested. SaveInventory leaves it out of the saved
    /// file.
    /// </summary>
    public void AddInventoryElement(System.Xml.XmlWriter xmlWriter , bool withInterfaces)
    {
      xmlWriter.WriteStartElement(XmlInventoryTags.Inventory);

      AddXmlOfDevices(xmlWriter);
      if (withInterfaces)
      {
        CompasGlobals.XmlGenerator.AppendInterfaceStatus(xmlWriter);
      }

      xmlWriter.WriteEndElement();

    }

    /// <summary>
    /// The document is built in memory and the XML writer is disposed before SaveMemoryStream. This
    /// ensures all output has reached the stream before it is written to inventory.xml. Each saved
    /// handler runs in its own try block. Setting XmlInventoryLoaded afterwards makes later
    /// scheduled passes stop skipping unavailable devices.
    /// </summary>
    public bool SaveInventory()
    {
      using (var resStream = new MemoryStream()) 
      {
        using (var xmlWriter = System.Xml.XmlWriter.Create(resStream, XmlGenerator.DefaultXmlWriterSettings)) 
        {
          xmlWriter.WriteStartDocument(true);
          AddInventoryElement(xmlWriter,false);
          xmlWriter.WriteEndDocument();
          xmlWriter.Flush();
        }
        try
        {

          CompasGlobals.XmlGenerator.SaveMemoryStream(resStream,CompasGlobals.FileMgr.GetFullPathUser("\\inventory.xml"));
          foreach (var onInventorySaved in OnInventorySaveds)
          {
            try
            {
              onInventorySaved();
            }
            catch(Exception ex)
            {
              CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
          }

          XmlInventoryLoaded = true;
          return true;
        }
        catch (Exception ex)
        {
          CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
          return false;
        }
      }
    }

    /// <summary>
    /// CAN and RS485 entries come from the device collection, filtered by exact type prefix.
    /// Ethernet and USB entries come from their own managers. An empty USB table is omitted, while
    /// the other tables are always written, even when empty.
    /// </summary>
    private void AddXmlOfDevices(System.Xml.XmlWriter xmlwriter)
    {
      xmlwriter.WriteStartElement(XmlInventoryTags.Devices);
      xmlwriter.WriteStartElement(XmlInventoryTags.CanTable);
      foreach (var dev in _devices)
      {
        if (dev.Info.TypePrefix != DeviceInfoCanNode.Prefix) continue;
        dev.Info.SaveSpecificInfoToXmlNode(dev, xmlwriter);
      }
      xmlwriter.WriteEndElement();

      xmlwriter.WriteStartElement(XmlInventoryTags.Rs485Table);
      foreach (var dev in _devices)
      {
        if (dev.Info.TypePrefix != DeviceInfoRs485.Prefix) continue;
        dev.Info.SaveSpecificInfoToXmlNode(dev, xmlwriter);
      }
      xmlwriter.WriteEndElement();

      xmlwriter.WriteStartElement(XmlInventoryTags.EthernetTable);
      foreach (var dev in CompasGlobals.EthDevMgr.EthernetDevices)
      {
        dev.Info.SaveSpecificInfoToXmlNode(dev, xmlwriter);
      }
      xmlwriter.WriteEndElement();

      if (CompasGlobals.UsbDeviceMgr.UsbDevices.Count > 0)
      {
        xmlwriter.WriteStartElement(XmlInventoryTags.UsbTable);
        foreach (var dev in CompasGlobals.UsbDeviceMgr.UsbDevices)
        {
          dev.Info.SaveSpecificInfoToXmlNode(dev, xmlwriter);
        }
        xmlwriter.WriteEndElement();
      }
      xmlwriter.WriteEndElement();
    }

    /// <summary>
    /// Each GetNew method below asks for a free id in the matching collection of energy system 1,
    /// then creates or gets that equipment.
    /// </summary>
    public DCSystemConverter GetNewDCSystemConverter()
    {
      var id = Equipment.GetFreeTypedEquipmentIdInCollection<DCSystemConverter>(EnergySystem.DicoDcSystemConverters); 
      return DCSystemConverter.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem, id);
    }

    public DcSystem GetNewDCSystem()
    {
      var id = Equipment.GetFreeTypedEquipmentIdInCollection<DcSystem>(EnergySystem.DicoDcSystems); 
      return DcSystem.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem, id);
    }

    public InverterSystem GetNewInverterSystem()
    {
      var id = Equipment.GetFreeTypedEquipmentIdInCollection<InverterSystem>(EnergySystem.DicoInverterSystems); 
      return InverterSystem.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem, id);
    }

    public RemotePowerFeedingSystem GetNewRemotePowerFeedingSystem()
    {
      var id = Equipment.GetFreeTypedEquipmentIdInCollection<RemotePowerFeedingSystem>(EnergySystem.DicoRemotePowerFeedingSystem); 
      return RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem, id);
    }

    /// <summary>
    /// Returns null when the path is empty or not valid, when the parent equipment does not exist,
    /// or when the tag has no standard info. The equipment is never created under a missing parent.
    /// </summary>
    public Equipment GetNewOrExistingEquipmentByPath(string path)
    {
      if (String.IsNullOrEmpty(path)) return null;
      var info = new Equipment.InfoFromEquPath(path);
      if (!info.Valid) return null;
      var parent = CompasGlobals.Site.GetEquipment(info.ParentPath);
      if (parent != null)
      {
        var equInfo = EquStdInfo.GetEquStdInfoOfType(info.EquTag);
        if (equInfo == null) return null;
        var equ = Equipment.CreateOrGetEqu(CompasGlobals,parent,equInfo, info.EquId);
        return equ;
      }
      return null;
    }

    public ConverterSystem GetNewConverterSystem()
    {
      var id = Equipment.GetFreeTypedEquipmentIdInCollection<ConverterSystem>(EnergySystem.DicoConverterSystems); 
      return ConverterSystem.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem, id);
    }

    /// <summary>
    /// Reuses the equipment at devInfo.EquPath when the path names an energy meter. Otherwise it
    /// creates a meter with the next free id. For RS485 devices, the meter's short path is written
    /// back into LinkedEquExtraInfo.
    /// </summary>
    public EnergyMeterEqu GetEnergyMeterFromDevInfo(DeviceInfo devInfo)
    {
      EnergyMeterEqu meter = null;
      if (!string.IsNullOrEmpty(devInfo.EquPath) && devInfo.EquPath.IndexOf(EquStdInfo.InfoEnergyMeter.TagName, StringComparison.Ordinal) != -1)
      {
        meter = GetNewOrExistingEquipmentByPath(devInfo.EquPath) as EnergyMeterEqu;
      }
      if (meter == null)
      {
        var id = Equipment.GetFreeTypedEquipmentIdInCollection<EnergyMeterEqu>(EnergySystem.DicoOfEnergyMeterEqus);
        meter = EnergyMeterEqu.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem, id);
      }
      if (devInfo is DeviceInfoRs485)
      {
        ((DeviceInfoRs485)devInfo).LinkedEquExtraInfo = meter.GetEquShortPathWithoutSite();
      }

      return meter;
    }

    public SolarPowerSystem GetNewSolarPowerSystem()
    {
      var id = Equipment.GetFreeTypedEquipmentIdInCollection<SolarPowerSystem>(EnergySystem.DicoSolarPowerSystems);
      return SolarPowerSystem.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem, id);
    }

    /// <summary>
    /// Same pattern as GetEnergyMeterFromDevInfo, but a null devInfo or path is accepted and leads
    /// straight to auto-creation under the site.
    /// </summary>
    public SensorsAndActuators GetExistingOrAutoCreateNextSensorsAndActuators(DeviceInfo devInfo)
    {
      SensorsAndActuators eqt = null;
      if (devInfo != null && devInfo.EquPath != null && devInfo.EquPath.IndexOf(EquStdInfo.InfoSensorsAndActuators.TagName, StringComparison.Ordinal) != -1)
      {
        eqt = GetNewOrExistingEquipmentByPath(devInfo.EquPath) as SensorsAndActuators;
      }
      if (eqt == null)
      {
        var id = Equipment.GetFreeTypedEquipmentIdInCollection<SensorsAndActuators>(Site.DicoOfSensorsAndActuators);
        eqt = SensorsAndActuators.CreateOrGetFromDeviceInventory(CompasGlobals, Site, id);
      }
      return eqt;
    }
    
    public AcUpSystem GetExistingOrAutoCreateNextUpsSystem(DeviceInfo devInfo)
    {
      AcUpSystem eqt = null;
      if (devInfo != null && devInfo.EquPath != null && devInfo.EquPath.IndexOf(EquStdInfo.InfoAcUpsSystem.TagName, StringComparison.Ordinal) != -1)
      {
        eqt = GetNewOrExistingEquipmentByPath(devInfo.EquPath) as AcUpSystem;
      }
      if (eqt == null)
      {
        var id = Equipment.GetFreeTypedEquipmentIdInCollection<AcUpSystem>(Site.EnergySystem1.DicoAcUpSystems);
        eqt = AcUpSystem.CreateOrGetFromDeviceInventory(CompasGlobals, Site.EnergySystem1, id);
      }
      return eqt;
    }

    public Site GetNewSubSite()
    {
      var id = Equipment.GetFreeTypedEquipmentIdInCollection<Site>(CompasGlobals.Site.DicoMonitoredSites);
      return Site.CreateOrGetFromDeviceInventory(CompasGlobals, CompasGlobals.Site, id);
    }

    public RemotePowerFeedingSystem GetRemotePowerFeedingSystem1()
    {
      return GetRemotePowerFeedingSystem(1);
    }

    /// <summary>
    /// If the id is still not in the dictionary after the create call, the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public RemotePowerFeedingSystem GetRemotePowerFeedingSystem(uint id)
    {
      if (!EnergySystem.DicoRemotePowerFeedingSystem.ContainsKey(id))
      {
        RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem , id);        
      }
      return EnergySystem.DicoRemotePowerFeedingSystem[id];
    }

    public RemoteDcSystem GetRemoteDcSystem(uint id)
    {
      if (!EnergySystem.DicoRemoteDcSystem.ContainsKey(id))
      {
        RemoteDcSystem.CreateOrGetFromDeviceInventory(CompasGlobals, EnergySystem, id);
      }
      return EnergySystem.DicoRemoteDcSystem[id];
    }

    /// <summary>
    /// Creates energy system 1 when the site has none, then reads it back from the site.
    /// </summary>
    public EnergySystem EnergySystem
    {
      get
      {
        if (CompasGlobals.SiteMgr.Site.EnergySystem1 == null)
        {
          ZalmeMex.Equipments.EnergySystem.CreateOrGetFromDeviceInventory(CompasGlobals,CompasGlobals.Site, 1);
        }
        return CompasGlobals.SiteMgr.Site.EnergySystem1;
      }
    }

    public Site Site
    {
      get { return CompasGlobals.SiteMgr.Site; }
    }

    public CompasGlobals CompasGlobalsLink
    {
      get { return CompasGlobals; }
    }

    public void AppendEntriesTxt(StringBuilder strB)
    {
      strB.Append(HelperInventory.GenerateTxtInfoForInventory(AllDevicesCopy));
    }

    public void RegisterContent()
    {
      AddVirtualFileSimple("devices.txt", AppendEntriesTxt);
      AddVirtualFileSimple("entries.txt", (strB) => strB.Append(HelperInventory.GenerateTxtInfoForInventoryEntries(AllDevicesCopy)));
      // With an "id" parameter, prints that object dictionary entry if the value parses within the
      // bounds 0 and 140, or prints "error" if it does not. With no DPC system, nothing is
      // printed. Without "id", prints all entries, or "error" when there is no DPC system.
      AddVirtualFileWithInfo("getdpc.txt", delegate(ref StringBuilder strB, RequestInfo info)
      {
        uint id = 0;
        var strBOut = new StringBuilder("");
        if (info.Hash.Contains("id"))
        {
          var str = info.Hash["id"].ToString();
          if (SomeFunctions.TryParseAndWriteUInt(str, ref id, 0, 140))
          {
            if (CompasGlobals.InventoryMgr.MyDpcSystem != null)
            {
              CompasGlobals.InventoryMgr.MyDpcSystem.AppendOdInfo(id, strBOut);
            }
          }
          else
          {
            strBOut.Append("error");
          }
        }
        else
        {
          if (CompasGlobals.InventoryMgr.MyDpcSystem != null)
          {
            CompasGlobals.InventoryMgr.MyDpcSystem.AppendOdsInfo(strBOut);
          }
          else
          {
            strBOut.Append("error");
          }
        }
        strB.Append(strBOut);
      });
      
    }

    /// <summary>
    /// Binds config element 90 of the given equipment to _persistentInventory, so
    /// UsePersistentInventory follows that setting. The choices offered are boolean.
    /// </summary>
    public void BindCf90(Equipment bindedEqu)
    {
      var elementConfig = new ElementConfig(bindedEqu, 90, CStrSite.InventoryIsPersistent, CStrGeneric.Inventory, CStrGeneric.General, Unit.NoneBool, _persistentInventory, "This is a True/False parameter used to activate or deactivate the persistent inventory");
      elementConfig.GetArrayOfChoices = ArraysOfChoices.Boolean;
    }
    private ElementControl _ct22SaveInventory;

    /// <summary>
    /// Control 60 reports CommandExecuted or CommandError depending on whether SaveInventory
    /// succeeded.
    /// </summary>
    public void BindCt60SaveInventory(Equipment bindedEqu)
    {
      _ct22SaveInventory = bindedEqu.ElementControl(60, CStrSite.Save, CStrGeneric.Inventory, CStrGeneric.General, (activationCode) =>
      {
        return SaveInventory() ? SomeEnum.SetValueCode.CommandExecuted : SomeEnum.SetValueCode.CommandError;
      }, "Writing a '1' to this control element will save save the inventory in a XML format. This file is read when the monitoring is starting in order to configure the monitoring. This file is also accessible trough the FTP server or can be downloaded trough the web interface.");
    }

    public List<OnCleanEquipmentInventory> OnCleanEquipmentInventoryDelegates = new List<OnCleanEquipmentInventory>();
    public delegate void OnCleanEquipmentInventory();
    /// <summary>
    /// Control 61 runs every registered clean handler, with each failure logged separately. It then
    /// marks the whole site for removal of absent equipment and reports CommandExecuting.
    /// </summary>
    public void BindCt61(Equipment bindedEqu)
    {
      bindedEqu.ElementControl(61, CStrSite.CleanEquipmentInventory, CStrGeneric.Inventory, CStrGeneric.General, delegate
      {
        foreach (var onCleanEquipmentInventoryDelegate in OnCleanEquipmentInventoryDelegates)
        {
          try
          {
            onCleanEquipmentInventoryDelegate();
          }
          catch (Exception ex)
          {
            Logger.Exception(ex);
          }
        }
        CompasGlobals.Site.SetMustBeRemovedIfAbsentRecursive();
        return SomeEnum.SetValueCode.CommandExecuting;
      }, String.Empty);
    }

    /// <summary>
    /// The "sa" test must come before the "s" test, because any "sa" path also starts with "s". For
    /// example, with site id 1, "sa2" is looked up as "s1_sa2" and "dc3" as "es1_dc3". Unknown
    /// prefixes return null.
    /// </summary>
    public Equipment GetEquipmentFromShortPath(string shortPath)
    {
      Equipment equ = null;
      if (shortPath == null)
      {
        return null;
      }
      if (shortPath.StartsWith("dc"))
      {
        equ = Site.EnergySystem1.GetSubEquipmentByShort("es1_" + shortPath);
      }
      else if (shortPath.StartsWith("invs"))
      {
        equ = Site.EnergySystem1.GetSubEquipmentByShort("es1_" + shortPath);
      }
      else if (shortPath.StartsWith("sa"))
      {
        equ = Site.GetSubEquipmentByShort("s" + Site.Id.ToString(StringMgr.TheCultureInfo) + "_" + shortPath);
      }
      else if (shortPath.StartsWith("s"))
      {
        equ = Site.GetSubEquipmentByShort(shortPath);
      }
      else if (shortPath.StartsWith("es"))
      {
        equ = Site.GetSubEquipmentByShort("s" + Site.Id.ToString(StringMgr.TheCultureInfo) + "_" + shortPath);
      }
      return equ;
    }

    /// <summary>
    /// Prefixes the path with "/site/energy_system/1" when it starts with a name under the energy
    /// system directly followed by a digit. It uses "/site" for "sa" or "es" paths, and the EVSE
    /// system 1 root for EVSE group paths. Each underscore-separated segment is then split at its
    /// first digit into a short name and an id. It becomes "/tag/id" when the short name is known,
    /// and is dropped otherwise.
    /// </summary>
    public static string ConvertShortPathToFullPath(string shortPath)
    {
      var strFull = "";
      var allPath = EquStdInfo.GetListOfShortNamesUnderEnergySystem();
      foreach (var item in allPath)
      {
        // A short path whose first segment is a name under the energy system and an id is rooted
        // at energy system 1.
        if (shortPath.StartsWith(item) && shortPath.Length > item.Length && Char.IsDigit(shortPath[item.Length]))
        {
          strFull += "/site/energy_system/1";
          break;
        }
      }

      if (strFull == "" && (shortPath.StartsWith("sa") || shortPath.StartsWith("es")))
      {
        strFull += "/site";
      }
      else if (shortPath.StartsWith(EquStdInfo.InfoEvseGroup.Shortname))
      {
        strFull += "/site/" + EquStdInfo.InfoEvseSystem.TagName + "/1";
      }
      var strTab = shortPath.Split('_');

      foreach (var str in strTab)
      {
        var strP = "";
        var strS = "";
        for (var i = 0; i < str.Length; i++)
        {
          if (Char.IsDigit(str[i]))
          {
            strP = str.Substring(0, i);
            strS = str.Substring((i));
            break;
          }
        }

        var info = EquStdInfo.GetEquStdInfoOfShortName(strP);
        if (info != null)
        {
          strFull += "/" + info.TagName + "/" + strS;
        }
      }

      return strFull;
    }

    /// <summary>
    /// Strips a leading "/site/1/" or "/site/", then maps each slash-separated token. Known names
    /// are joined with '_' and numeric tokens are appended directly. For example, with "a" mapped
    /// to "x", "/site/1/a/3/a/4" gives "x3_x4". Any other token makes the whole result empty.
    /// </summary>
    public static string ConvertFullPathToShortPath(string fullPath, IDictionary<string, string> paths)
    {
      if (String.IsNullOrEmpty(fullPath)) return String.Empty;

      if (fullPath.StartsWith("/site/1/"))
      {
        fullPath = fullPath.Remove(fullPath.IndexOf("/site/1/"), "/site/1/".Length);
      }
      if (fullPath.StartsWith("/site/"))
      {
        fullPath = fullPath.Remove(fullPath.IndexOf("/site/"), "/site/".Length);
      }
      var tokens = fullPath.Split('/');
      var strBuilder = new StringBuilder();
      foreach (var key in tokens)
      {
        uint id = 0;
        if (paths.ContainsKey(key))
        {
          if (strBuilder.Length > 0)
            strBuilder.Append('_');
          strBuilder.Append(paths[key]);
        }
        else if (SomeFunctions.TryParseAndWriteUInt(key, ref id, 0, uint.MaxValue))
        {
          strBuilder.Append(key);
        }
        else
        {
          return string.Empty;
        }
      }
      return strBuilder.ToString();
    }
  }
}
