/*
 * Exposes relays 25 to 32 of the Cordex DC system as paired get and set accessors, plus accessors
 * for the local IP address and mask and the data shapes Battery, Output and LoadShareState. Each
 * relay accessor forwards its fixed relay number to TryGetRelay or TrySetRelay. The accessors hold
 * no state of their own, and the relay number is the only thing that differs between them.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Entry;
using ZalmeMex.SnmpDevices;

namespace ZalmeMex.EquipmentProxy
{
  public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
  {
    /// <summary>
    /// Every accessor is marked NoInlining so the JIT keeps it as a separate method rather than
    /// folding its body into callers.
    /// </summary>
    [MethodImpl (MethodImplOptions.NoInlining)]
    private void SetRelay25 (uint val)
    { 
      // The uint argument is cast to int before forwarding; in an unchecked context a value above
      // int.MaxValue, such as 4294967295, arrives as -1.
      TrySetRelay (25, (int)val);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetRelay26 ()
    { 
      return TryGetRelay (26);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private void SetRelay26 (uint val)
    { 
      TrySetRelay (26, (int)val);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetRelay27 ()
    { 
      return TryGetRelay (27);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private void SetRelay27 (uint val)
    { 
      TrySetRelay (27, (int)val);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetRelay28 ()
    { 
      return TryGetRelay (28);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private void SetRelay28 (uint val)
    { 
      TrySetRelay (28, (int)val);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetRelay29 ()
    { 
      return TryGetRelay (29);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private void SetRelay29 (uint val)
    { 
      TrySetRelay (29, (int)val);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetRelay30 ()
    { 
      return TryGetRelay (30);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private void SetRelay30 (uint val)
    { 
      TrySetRelay (30, (int)val);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetRelay31 ()
    { 
      return TryGetRelay (31);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private void SetRelay31 (uint val)
    { 
      TrySetRelay (31, (int)val);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetRelay32 ()
    { 
      return TryGetRelay (32);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private void SetRelay32 (uint val)
    { 
      TrySetRelay (32, (int)val);
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetMyIp ()
    { 
      // The address is returned packed into a uint, read from the global network connection,
      // rather than as text.
      return CompasMonitoringGlobals.NetConnection.MyIpUint ();
    }
    
    [MethodImpl (MethodImplOptions.NoInlining)]
    private uint GetMyMask ()
    { 
      // The mask is returned in the same uint form as GetMyIp, from the same global connection.
      return CompasMonitoringGlobals.NetConnection.MyMaskUint ();
    }
    
    public enum LoadShareState
    {
      Done,
      RequestingCurrentUpdate
    }
    
    public struct Battery
    {
      /// <summary>
      /// Battery and Output are mutable value types, so copies are independent and a field written
      /// on a copy does not change the original.
      /// </summary>
      public float Current;
      public float Power;
      public float Temperature;
    }
    
    public struct Output
    {
      public float Voltage;
      public float Current;
      public float CurrentPhase0;
      public float CurrentPhase1;
      public float CurrentPhase2;
      public float CurrentPhase3;
      public float CurrentMax;
      public float CurrentMaxNominal;
      public float CurrentMaxNominalOnlyActive;
      public float Power;
      public float PowerPhase0;
      public float PowerPhase1;
      public float PowerPhase2;
      public float PowerPhase3;
      public float PowerMax;
      public float PowerMaxNominal;
      public float PowerLoad;
      public float CurrentLoad;
    }
  }
}
