/*
 * Builds six emulated centrals and, once the site's remote power feeding system is ready, fills
 * the rack-to-site relation tables of its up converter systems 1 to 5. RefreshEmulation is the
 * repeated entry point. It checks the initok latch and the number of up converter systems, then
 * calls CentralInitAndCreateRelations once per system, each with a start site five above the one
 * before. Each call writes its relation cells, then refreshes the up converter proxy and the
 * feeding system's remote sites dictionary.
 */
#region using directives
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using ZalmeMex.Monitoring;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Emulation.Nodes;
#endregion

namespace ZalmeMex.Emulation.System
{
  public class EmulatedSystemRemotePowerFeeding : EmulatedSystem
  {
    /// <summary>
    /// The variant of the system, which sets the types of the remote sites the centrals feed
    /// (Features/Emulation/Nodes/EmulatedCentral).
    /// </summary>
    public enum OtherParam
    {
      /// <summary>
      /// Every central this class's constructor builds is given this value.
      /// </summary>
      None,
      TwentyRack80Remote
    }

    #region Constructor
    /// <summary>
    /// The centrals are numbered 100 down to 95, all with the default up converter shelf type and
    /// no variant; they are held only in locals here.
    /// </summary>
    public EmulatedSystemRemotePowerFeeding(CompasGlobals compasMonitoringGlobals)
      : base(compasMonitoringGlobals)
    {
      EmulatedCentral central0 = new EmulatedCentral(_compasMonitoringGlobals, 100, UpConvShelfType.Default, OtherParam.None);
      EmulatedCentral central1 = new EmulatedCentral(_compasMonitoringGlobals, 99, UpConvShelfType.Default, OtherParam.None);
      EmulatedCentral central2 = new EmulatedCentral(_compasMonitoringGlobals, 98, UpConvShelfType.Default, OtherParam.None);
      EmulatedCentral central3 = new EmulatedCentral(_compasMonitoringGlobals, 97, UpConvShelfType.Default, OtherParam.None);
      EmulatedCentral central4 = new EmulatedCentral(_compasMonitoringGlobals, 96, UpConvShelfType.Default, OtherParam.None);
      EmulatedCentral central5 = new EmulatedCentral(_compasMonitoringGlobals, 95, UpConvShelfType.Default, OtherParam.None);
    }
    #endregion

    #region Refresh Emulation
    /// <summary>
    /// Set to true only after all five relation setups have run, and nothing in this class clears
    /// it, so each instance writes the relations at most once.
    /// </summary>
    private bool initok = false;
    public override void RefreshEmulation()
    {
      // Relations can be set only once the feeding system exists and has the five up converter systems set below
      // (after a restart they come back one by one). Until then this retries on every refresh, and afterwards it
      // never runs again.
      if (!initok && (_compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem != null) && (_compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem.Count >= 5))
      {
        // Start sites go up in steps of five (5, 10, 15, 20, 25), and each system gets four
        // consecutive sites: system 1 gets 5 to 8 and system 5 gets 25 to 28, so the ranges never
        // overlap.
        CentralInitAndCreateRelations(1, 5);
        CentralInitAndCreateRelations(2, 10);
        CentralInitAndCreateRelations(3, 15);
        CentralInitAndCreateRelations(4, 20);
        CentralInitAndCreateRelations(5, 25);
        // This line is reached only when every call above returns; if one throws, the latch stays
        // false and the next refresh runs all five again, starting from system 1.
        initok = true;
      }
    }
    /// <summary>
    /// Looks up up converter system id, then fills rows 0, 2, 3, 4, 5 and 9 of its relation table,
    /// columns 0 to 3, with site numbers from startSite to startSite + 3; rows 1 and 6 to 8 keep
    /// their values.
    /// </summary>
    public void CentralInitAndCreateRelations(uint id, uint startSite)
    {
      this._compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.RefreshSlow();
      // Rows 0 and 2 send all four columns to startSite itself.
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[0, 0] = startSite;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[0, 1] = startSite;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[0, 2] = startSite;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[0, 3] = startSite;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[2, 0] = startSite;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[2, 1] = startSite;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[2, 2] = startSite;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[2, 3] = startSite;
      // Row 3 is the only row spread across four sites: with startSite 10, columns 0 to 3 get 10,
      // 11, 12 and 13.
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[3, 0] = startSite;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[3, 1] = startSite + 1;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[3, 2] = startSite + 2;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[3, 3] = startSite + 3;
      // Rows 4, 5 and 9 each send all four columns to one site, startSite + 1, + 2 and + 3 in
      // turn; with startSite 10 that is 11, 12 and 13.
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[4, 0] = startSite + 1;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[4, 1] = startSite + 1;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[4, 2] = startSite + 1;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[4, 3] = startSite + 1;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[5, 0] = startSite + 2;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[5, 1] = startSite + 2;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[5, 2] = startSite + 2;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[5, 3] = startSite + 2;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[9, 0] = startSite + 3;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[9, 1] = startSite + 3;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[9, 2] = startSite + 3;
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RackSiteRelation[9, 3] = startSite + 3;
      // The proxy refresh and the remote sites dictionary refresh come after all the cells are
      // written, so both see the complete table.
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyTyped.RefreshSlow();
      _compasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.ProxyRfs.RefreshRemoteSitesDico();
    }
    #endregion
  }
}
