/*
 * Rolls the per-shelf LPS36 proxies of a remote power feeding system up into system-wide site
 * counts, failure totals and per-site line and power figures. The constructor creates the shared
 * configuration and registers this proxy on the system. Link methods attach CANopen nodes by
 * routing them to the up-converter system for their shelf. RefreshSlow rebuilds the totals only
 * after some shelf has refreshed. It then calls RefreshRemoteSitesDico to reconcile the remote
 * site list with the rack mappings.
 */
using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;
using ZalmeMex.Entry;

namespace ZalmeMex.EquipmentProxy
{
  using CStr = ZalmeMex.Strings.CStr;

  public class ProxyRemotePowerFeedingSystemLps : ProxyEquipment
  {
    /// <summary>
    /// Each of the four maps is keyed by site id, and its value counts how many shelves (or, for
    /// ListOfAllSites, rack positions) report that site.
    /// </summary>
    public Dictionary<uint, int> ListOfMonitoredSites;
    public Dictionary<uint, int> ListOfPoweredSiteId;
    public Dictionary<uint, int> ListOfAllSites;
    public Dictionary<uint, int> ListOfPoweredSiteIdWithPossibleFeedProblem;

    public uint NumberOfUpConverterFailure;
    public uint NumberOfSlotWithFailure;
    private readonly RemotePowerFeedingSystem _remotePowerFeeding;
    public GlobalConfigLps GlConfigLps;

    public bool IsAlnotra;
    /// <summary>
    /// Tick of the last full rebuild; zero means none has run yet, so the next RefreshSlow always
    /// runs.
    /// </summary>
    private int _tickLastFullRefresh;


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ProxyRemotePowerFeedingSystemLps(RemotePowerFeedingSystem rem):base(rem)
    {
      ListOfMonitoredSites = new Dictionary<uint, int>();
      ListOfPoweredSiteId = new Dictionary<uint, int>();
      ListOfAllSites = new Dictionary<uint, int>();
      ListOfPoweredSiteIdWithPossibleFeedProblem = new Dictionary<uint, int>();

      _remotePowerFeeding = rem;

      // GlConfigLps must exist before InitTableAll, because InitTableConfig dereferences its
      // fields.
      GlConfigLps=new GlobalConfigLps(BindedEqu);
      BindedEqu.InitTableAll();
      rem.ProxyLps = this;
    } // end ProxyRemotePowerFeedingSystemLps

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void RefreshRemoteSitesDico()
    {
      // Counts are zeroed, not cleared, before counting; keys still at zero after the scan
      // are removed below.
      ProxyUpConverterSystemLps36.ResetDicoValues(ref ListOfAllSites);
      
      // Counts every non-zero rack-to-site entry across all shelves; for example, site 7 mapped at
      // two rack positions ends with ListOfAllSites[7] == 2.
      foreach (UpConverterSystem converterSystem in _remotePowerFeeding.DicoUpConverterSystem.Values)
      {
        if (converterSystem.ProxyLps36 != null)
        {
          // Scans the fixed 9-by-4 RackSiteRelation grid; zero marks an empty position and is
          // skipped.
          for (int i = 0; i < 9;i++)
          {
            for (int j = 0; j < 4;j++)
            {
              uint val = converterSystem.ProxyLps36.RackSiteRelation[i, j];
              if (val != 0)
              {
                if (!ListOfAllSites.ContainsKey(val))
                {
                  ListOfAllSites.Add(val, 1);
                  // A site seen for the first time that has no RemoteSite yet gets one created or
                  // fetched from the device inventory.
                  if (!_remotePowerFeeding.DicoRemoteSite.ContainsKey(val))
                  {
                    RemoteSite.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, _remotePowerFeeding, val, 0);
                  }
                }
                else
                {
                  ListOfAllSites[val] = (ListOfAllSites[val] + 1);
                }
              }
            } // end for j
          } // end for i
        }
      } // end foreach Up_converter

      ProxyUpConverterSystemLps36.CleanDicoIfZero(ref ListOfAllSites);
      // Sites dropped from ListOfAllSites are only marked not present, not removed from
      // DicoRemoteSite, so their objects stay available.
      foreach (uint sitID in _remotePowerFeeding.DicoRemoteSite.Keys)
      {
        if (!ListOfAllSites.ContainsKey(sitID))
        {
          _remotePowerFeeding.DicoRemoteSite[sitID].Present = false;
        }
      }
    } // end RefreshRemoteSitesDico

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void InitTableDescription()
    {
      TableDescription.Clear();
      // Assumes the table was cleared first, so the single standard description is not added
      // twice.
      BindedEqu.AddStandardEquipmentDescriptionReference(1, 2, "LPS");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void InitTableAlarm()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void InitTableData()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void InitTableConfig()
    {
      // Element ids 10 to 13 are the input voltage shutdown and restart limits, and 21 is the low
      // current threshold; each is bound to the matching GlConfigLps value.
      new ElementConfig(BindedEqu, 10, CStr._Remote.VinHighShutdown, CStr.Invert.DCInput, null, SomeEnum.Unit.Volt, GlConfigLps.VinHighShutdown, "");
      new ElementConfig(BindedEqu, 11, CStr._Remote.VinHighRestart, CStr.Invert.DCInput, null, SomeEnum.Unit.Volt, GlConfigLps.VinHighRestart, "");
      new ElementConfig(BindedEqu, 12, CStr._Remote.VinLowShutdown, CStr.Invert.DCInput, null, SomeEnum.Unit.Volt, GlConfigLps.VinLowShutdown, "");
      new ElementConfig(BindedEqu, 13, CStr._Remote.VinLowRestart, CStr.Invert.DCInput, null, SomeEnum.Unit.Volt, GlConfigLps.VinLowRestart, "");

      new ElementConfig(BindedEqu, 21, CStr._Remote.LowCurrentThreshold, CStr.Gen.General, null, SomeEnum.Unit.mAmpere, GlConfigLps.LowCurrentThreshold, "");
      BindedEqu.AddStandardEquipmentConfig();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void InitTableControl()
    {
    }
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool LinkWithNodeLps(NodeLps36 node)
    {
      // Both the shelf and the slot objects must be valid; if either is missing, nothing is
      // linked.
      if (!node.OdShelfId.Valid) return false;
      if (!node.OdSlotId.Valid) return false;

      uint upConvertersystemId = node.OdShelfId.Value;
      // The node is bound to this equipment before the shelf link is tried, and the binding stays
      // even when that link fails.
      node.EquipmentSimpleLink = BindedEqu;

      UpConverterSystem upConverter = UpConverterSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, _remotePowerFeeding, upConvertersystemId, 0);
      if (upConverter.ProxyLps36.LinkWithNodeLps(node))
      {
        return true;
      }
      return false;
    } // end LinkWithNodeLps

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool LinkWithMcuRpfs(NodeMcuRpfs node)
    {
      IsAlnotra = true;
      // The shelf id comes from the node id offset by 100; for example, node 103 maps to
      // up-converter system 3.
      uint upConvertersystemId = node.MyNodeId - 100;
      node.EquipmentSimpleLink = BindedEqu;

      UpConverterSystem upConverter = UpConverterSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, _remotePowerFeeding, upConvertersystemId, 0);
      if (upConverter.ProxyLps36.LinkWithMcuRpfs(node))
      {
        return true;
      }
      return false;
    } // end LinkWithMcuRpfs

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void RefreshSlow()
    {
      int tickCount = CompasStaticVars.CachedTickCount;

      // After the first run, a rebuild happens only when some shelf's last full refresh is at or
      // after ours.
      if (_tickLastFullRefresh != 0)
      {
        bool forceRefresh = false;
        foreach (UpConverterSystem converterSystem in _remotePowerFeeding.DicoUpConverterSystem.Values)
        {
          if (converterSystem.ProxyLps36 != null)
          {
            // Subtracting ticks instead of comparing them keeps the order right across tick
            // counter wraparound, when unchecked and less than int.MaxValue apart.
            if ((converterSystem.ProxyLps36.TickLastFullRefresh - _tickLastFullRefresh) >= 0)
            {
              forceRefresh = true;
              break;
            }
          }
        }
        if (!forceRefresh) return;
      }

      // If the cached tick happens to be zero, the next call is treated as a first run and
      // rebuilds unconditionally.
      _tickLastFullRefresh = tickCount;

      // Totals are summed in locals and stored only after all shelves are done, so the fields move
      // from one complete total to the next.
      uint numberOfUpConverterFailure = 0;
      uint numberOfSlotWithFailure = 0;
      ProxyUpConverterSystemLps36.ResetDicoValues(ref ListOfPoweredSiteId);
      ProxyUpConverterSystemLps36.ResetDicoValues(ref ListOfMonitoredSites);

      ProxyUpConverterSystemLps36.ResetDicoValues(ref ListOfPoweredSiteIdWithPossibleFeedProblem);
      foreach (UpConverterSystem converterSystem in _remotePowerFeeding.DicoUpConverterSystem.Values)
      {
        // Like the other loops, a shelf whose ProxyLps36 is null is skipped.
        if (converterSystem.ProxyLps36 == null) continue;
        // Tallies how many shelves report each site; for example, site 12 powered from shelves 3
        // and 5 gives ListOfPoweredSiteId[12] == 2.
        foreach (uint sitID in converterSystem.ProxyLps36.ListOfPoweredSiteId.Keys)
        {
          if (!ListOfPoweredSiteId.ContainsKey(sitID))
          {
            ListOfPoweredSiteId.Add(sitID, 1);
          }
          else
          {
            ListOfPoweredSiteId[sitID] = (ListOfPoweredSiteId[sitID] + 1);
          }
        }
        foreach (uint sitID in converterSystem.ProxyLps36.ListOfMonitoredSiteId.Keys)
        {
          if (!ListOfMonitoredSites.ContainsKey(sitID))
          {
            ListOfMonitoredSites.Add(sitID, 1);
          }
          else
          {
            ListOfMonitoredSites[sitID] = (ListOfMonitoredSites[sitID] + 1);
          }
        }
        foreach (uint sitID in converterSystem.ProxyLps36.ListOfPoweredSiteIdWithPossibleFeedProblem.Keys)
        {
          if (!ListOfPoweredSiteIdWithPossibleFeedProblem.ContainsKey(sitID))
          {
            ListOfPoweredSiteIdWithPossibleFeedProblem.Add(sitID, 1);
          }
          else
          {
            ListOfPoweredSiteIdWithPossibleFeedProblem[sitID] = ListOfPoweredSiteIdWithPossibleFeedProblem[sitID] + 1;
          }
        }

        // Failure totals add up the per-shelf counters; shelves reporting 1 and 2 failed
        // up-converters give NumberOfUpConverterFailure == 3.
        numberOfUpConverterFailure += converterSystem.ProxyLps36.NumberOfUpConverterFailure;
        numberOfSlotWithFailure += converterSystem.ProxyLps36.NumberOfSlotWithFailure;
      } // end foreach Up_converter
      ProxyUpConverterSystemLps36.CleanDicoIfZero(ref ListOfPoweredSiteId);
      ProxyUpConverterSystemLps36.CleanDicoIfZero(ref ListOfMonitoredSites);
      ProxyUpConverterSystemLps36.CleanDicoIfZero(ref ListOfPoweredSiteIdWithPossibleFeedProblem);
      NumberOfUpConverterFailure = numberOfUpConverterFailure;
      NumberOfSlotWithFailure = numberOfSlotWithFailure;

      // --- Refresh all sites
      RefreshRemoteSitesDico();

      // -- Refresh RemoteSite data
      foreach (RemoteSite rs in _remotePowerFeeding.DicoRemoteSite.Values)
      {
        // Line counts and power are reset for each site and summed over every shelf; shelves
        // giving 2 lines at 40 and 1 line at 15 set 3 lines and 55.
        uint numberOfLine = 0;
        float powerToRs = 0;
        ProxyUpConverterSystemLps36.RemInfo data;
        foreach (UpConverterSystem converterSystem in _remotePowerFeeding.DicoUpConverterSystem.Values)
        {
          if (converterSystem.ProxyLps36 == null) continue;
          data = converterSystem.ProxyLps36.GetNumberOfPowerLineConnectedToSiteId(rs.Id);
          numberOfLine += data.NumberOfLine;
          powerToRs += data.Power;
        }
        rs.ProxyRS.NumberOfConfiguredPowerLine = numberOfLine;
        rs.ProxyRS.InputPower = powerToRs;
      }

      // Runs last, after the site list and per-site figures have been rebuilt.
      _remotePowerFeeding.RefreshDigitalInputsBindingsForLps();
    }

    #region GlobalConfigLps----------------------------------------------------
    /// <summary>
    /// Holds the shared LPS thresholds as persisted configuration entries bound to the equipment.
    /// </summary>
    public class GlobalConfigLps
    {
      public EntFloatCf VinHighShutdown;
      public EntFloatCf VinHighRestart;
      public EntFloatCf VinLowShutdown;
      public EntFloatCf VinLowRestart;
      public EntUintCf LowCurrentThreshold;

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public GlobalConfigLps(Equipment BindedEqu)
      {
        // Voltage limits default inside a 30 to 90 range shown with two decimals. Each restart
        // limit sits 3 inside its shutdown limit, 62 under 65 high and 40 over 37 low, which gives
        // a hysteresis band.
        VinHighShutdown = new EntFloatCf(BindedEqu, "VinHighShutdown", 65, 30, 90, "F2");
        VinHighRestart = new EntFloatCf(BindedEqu, "VinHighRestart", 62, 30, 90, "F2");
        VinLowShutdown = new EntFloatCf(BindedEqu, "VinLowShutdown", 37, 30, 90, "F2");
        VinLowRestart = new EntFloatCf(BindedEqu, "VinLowRestart", 40, 30, 90, "F2");
        // Low current threshold defaults to 0 within a range of 0 to 2000.
        LowCurrentThreshold = new EntUintCf(BindedEqu, "LowCurrentThreshold", 0, 0, 2000);
      }
    }
    #endregion //---------GlobalConfigLps-------------------
  }
}
