/*
 * Exposes a raw settings word as seven read-only flags, one per bit from 0 to 6; the properties
 * compute from BooleanSettings on every read, so updating the field updates them all.
 */
namespace ZalmeMex.CanOpen.Nodes
{
  using System;

  public class CordexBooleanSettings
  {
    public UInt32 BooleanSettings;

    /// <summary>
    /// Example: BooleanSettings = 5 sets RampTestEnable (bit 0) and SoftStartRampRateFast (bit 2).
    /// </summary>
    public bool RampTestEnable { get { return (BooleanSettings & ((UInt32)1 << 0)) == ((UInt32)1 << 0); } }
    public bool ClPlAlarmEnable { get { return (BooleanSettings & ((UInt32)1 << 1)) == ((UInt32)1 << 1); } }
    public bool SoftStartRampRateFast { get { return (BooleanSettings & ((UInt32)1 << 2)) == ((UInt32)1 << 2); } }
    public bool TempDisplayScaleC { get { return (BooleanSettings & ((UInt32)1 << 3)) == ((UInt32)1 << 3); } }
    public bool LocalAccessAlarmEnable { get { return (BooleanSettings & ((UInt32)1 << 4)) == ((UInt32)1 << 4); } }
    public bool RemoteShutdownEnable { get { return (BooleanSettings & ((UInt32)1 << 5)) == ((UInt32)1 << 5); } }
    public bool RemoteEqAlarmEnable { get { return (BooleanSettings & ((UInt32)1 << 6)) == ((UInt32)1 << 6); } } 
  }
}
