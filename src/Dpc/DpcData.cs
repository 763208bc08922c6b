using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Dpc
{
    using CStr = ZalmeMex.Strings.CStr;
    /// <summary>
    /// Class handling the DPC id 
    /// </summary>
    public class DpcId
    {
        /// <summary>
        /// Full dpc id (with type)
        /// </summary>
        public int Id;

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="id">Id as UInt32 received from Dpc</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DpcId(uint id)
        {
            // The unsigned value is reinterpreted as int with the bits unchanged. When bit 31 is
            // set, Id is negative.
            Id = (int)id;
        }

        /// <summary>
        /// Protocol type
        /// </summary>
        public int Prtcltyp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // An arithmetic shift, so a negative Id gives a negative protocol type. For
                // example, 0x00ABCDEF >> 20 = 0xA.
                int prtcltyp = Id >> 20;
                return prtcltyp;

            }
        }

        /// <summary>
        /// Peer to peer ? => valid only for timed one
        /// </summary>
        public int Ptp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ((Id >> 19) & 0x1);
            }
        }

        /// <summary>
        /// Counter => valid only for timed one
        /// </summary>
        public int Cnt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ((Id >> 18) & 0x1);
            }
        }

        /// <summary>
        /// Reserved 1 bit 1 => valid only for timed one
        /// </summary>
        public int Rsv1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ((Id >> 17) & 0x1);
            }

        }

        /// <summary>
        /// Reserved 1 bit 2 => valid only for timed one
        /// </summary>
        public int Rsv2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ((Id >> 16) & 0x1);
            }

        }

        /// <summary>
        /// Destination address ( 8 bits full = Initiator is 0xFF)
        /// </summary>
        public int DstAddr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Bits 8 to 15. For example, for Id 0x0012FF34 this gives 0xFF.
                return ((Id >> 8) & 0xFF);
            }
        }
        
        /// <summary>
        /// Source Address (8 bits full = Initiator is 0xFF)
        /// </summary>
        public int SrcAddr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The low byte, bits 0 to 7. For 0x0012FF34 this gives 0x34.
                return (Id & 0xFF);
            }
        }

        /// <summary>
        /// String for the logging
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Rsv1 and Rsv2 are left out of the log text. Protocol type and addresses are shown in
            // hexadecimal.
            return Prtcltyp.ToString("X") + " Ptp:" + Ptp+ " Cnt: " + Cnt+" Dest:" + DstAddr.ToString("X") +" Src:" + SrcAddr.ToString("X");
        }

    }

    /// <summary>
    /// Base abstract class for Dpc operation
    /// </summary>
    public abstract class DpcOpDataType : IRefresh
    {
        #region Contruction fields
        /// <summary>
        /// Data Type
        /// </summary>
        public int     DataTyp;
        /// <summary>
        /// Name of the data
        /// </summary>
        public string  Name;
        /// <summary>
        /// Default : no valid value, changed after first request answer received
        /// </summary>
        public bool    Valid;
        /// <summary>
        /// Refresh time : in ms
        /// </summary>
        public int     RefreshTimeMs;
        #endregion

        #region run fields
        /// <summary>
        /// Last request time
        /// </summary>
        public int     LastRequestTime { get; set; }
        /// <summary>
        /// Last update Time
        /// </summary>
        public int     LastUpdateTime { get; set; }
        /// <summary>
        /// Next time to query the value
        /// </summary>
        public int     NextTick = CompasStaticVars.CachedTickCount;
        /// <summary>
        /// Internal data received array
        /// </summary>
        public byte[]   ArrayValue = new byte[4];
        #endregion

        /// <summary>
        /// Renvoie le temps depuis lequel a été émise la dernière requête
        /// </summary>
        public int TimeMsSinceLastRequest { get; set; }

        /// <summary>
        /// Renvoie le temps depuis lequel a été reçu la dernière donnée
        /// </summary>
        public int TimeMsSinceLastUpdate { get; set; }

        uint IRefresh.TimeMsSinceLastUpdate
        {
            get { return (uint)TimeMsSinceLastUpdate; }
        }

        bool IRefresh.Valid
        {
            get { return Valid; }
        }

        public EEntState EntState
        {
            get { return Valid ? EEntState.Valid : EEntState.Invalid; }
        }

        /// <summary>
        /// Indique si la donnée a déjà pu être reçue depuis les 10 dernières secondes
        /// </summary>
        public bool DidNotReceivedInitialAnswer
        {
            // True only when nothing has been received and more than 10000 ms have passed since
            // the last request. This relies on the caller keeping TimeMsSinceLastRequest up to
            // date.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return !Valid && TimeMsSinceLastRequest > 10000; }
        }

        /// <summary>
        /// Format string to use
        /// </summary>
        public string FormatString = "F1";
        
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="dico">Dico of all values</param>
        /// <param name="dataTyp">Data Type</param>
        /// <param name="name">Name of the data</param>
        /// <param name="aRefreshTimeMilliseconds">Refresh time : in ms</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DpcOpDataType(Dictionary<int,DpcOpDataType> dico, int dataTyp, string name, int aRefreshTimeMilliseconds)
        {
            DataTyp          = dataTyp;
            Name             = name;
            RefreshTimeMs    = aRefreshTimeMilliseconds;
            // Both times are placed more than one refresh period in the past, so the first poll
            // treats the item as already due.
            LastRequestTime  = CompasStaticVars.CachedTickCount - aRefreshTimeMilliseconds - 1000;
            LastUpdateTime   = CompasStaticVars.CachedTickCount - aRefreshTimeMilliseconds - 1000;
            // Dictionary.Add throws when a second item uses the same DataTyp.
            dico.Add(DataTyp, this);
        }

        /// <summary>
        /// Change the refresh value
        /// </summary>
        /// <param name="array">The array we read</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NewRefresh(byte[] array)
        {
            // The array is stored by reference and not copied. The value getters read its first 4
            // bytes, so it must hold at least 4 bytes.
            ArrayValue          = array;
            Valid               = true;
            LastUpdateTime      = CompasStaticVars.CachedTickCount;
        }

        /// <summary>
        /// Reset the wait time
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetWaitTick()
        {
            // Tick values are ints, so the addition wraps around together with the tick count.
            NextTick = CompasStaticVars.CachedTickCount + RefreshTimeMs;
        }

        private readonly IStrPtr       _key = CStr.Gen.Empty;
        public IStrPtr Key
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // _key is readonly and is never set in this class away from Empty, so each call
                // builds a fresh string from the hexadecimal DataTyp.
                if (_key == CStr.Gen.Empty)
                    return InternalStr.New(DataTyp.ToString("X"));
                return this._key;
            }
        }

    }

    /// <summary>
    /// Data of type float
    /// </summary>
    public class DpcOpDataTypeFloat : DpcOpDataType,IEntryFloat
    {

        #region IEntryFloat Members
        /// <summary>
        /// Value
        /// </summary>
        public float Value
        {
            // Decodes the stored bytes in the machine's native byte order, which is little-endian
            // on Windows x86 and x64.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return BitConverter.ToSingle(ArrayValue, 0); }
        }

        #endregion

        #region Generique
        /// <summary>
        /// Value
        /// </summary>
        public string ValueString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Value.ToString(FormatString, CompasStaticVars.TheNumberFormat); }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="dico">Dico of all types</param>
        /// <param name="dataTyp">dataType</param>
        /// <param name="name">Name of the data</param>
        /// <param name="aRefreshTimeMilliseconds">refresh time</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DpcOpDataTypeFloat(Dictionary<int,DpcOpDataType> dico, int dataTyp, string name, int aRefreshTimeMilliseconds) : base(dico, dataTyp,name, aRefreshTimeMilliseconds)
        {
        }

        /// <summary>
        /// Object returned by the equipment.
        /// </summary>
        public object Obj
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Value; }
        }

        /// <summary>
        /// Object string
        /// </summary>
        /// <returns>name : value</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // The log output uses 5 decimals and the current culture, unlike ValueString, which
            // uses FormatString and the shared number format.
            return DataTyp.ToString("X") + " : " + Value.ToString("F5") + " (" + Name + ")";
        }
        #endregion
    }

    /// <summary>
    /// Data of type uint
    /// </summary>
    public class DpcOpDataTypeUInt : DpcOpDataType,IEntryUInt
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="dico">Dico of all types</param>
        /// <param name="dataTyp">dataType</param>
        /// <param name="name">Name of the data</param>
        /// <param name="aRefreshTimeMilliseconds">refresh time</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DpcOpDataTypeUInt(Dictionary<int,DpcOpDataType> dico, int dataTyp, string name, int aRefreshTimeMilliseconds) : base(dico, dataTyp,name, aRefreshTimeMilliseconds)
        {
        }

        #region IEntryUInt Members
        /// <summary>
        /// Value
        /// </summary>
        public uint Value
        {
            // Bytes are read in native byte order, the same way as the float variant.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return BitConverter.ToUInt32(ArrayValue, 0); }
        }
        #endregion

        #region Generique

        /// <summary>
        /// Value
        /// </summary>
        public string ValueString
        {
            // FormatString defaults to "F1", so unsigned values are shown with one decimal, for
            // example 42 becomes "42.0" under a culture that uses a dot as the decimal separator.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Value.ToString(FormatString, CompasStaticVars.TheNumberFormat); }
        }

        /// <summary>
        /// Object returned by the equipment.
        /// </summary>
        public object Obj
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Value; }
        }
        #endregion
    }
}
