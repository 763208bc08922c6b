/*
 * Wraps one CANopen rectifier node: it decides whether a node is a rectifier, finds its product
 * model from the software info, and builds the object dictionary entries to poll. The product
 * model must be set before the entries are built, because several entries and alarms are created
 * only for some models. The status word arrives through TPDO1 or through polling. Each refresh
 * decodes it into MyState, which the alarm condition delegates read. The constructor builds
 * MyState first, then the model, then the entries, and creates Tpdo1 only once OdCarStatus exists,
 * since its callback uses that entry.
 */
using Compas = ZalmeMex;
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using SeverityType = ZalmeMex.Elements.SomeEnum.SeverityType;

namespace ZalmeMex.CanOpen.Nodes
{
    using CStr = ZalmeMex.Strings.CStr;
    using TpdoEnt = ZalmeMex.Features.CanOpen.OdEntries.TpdoEnt;
    using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;
    /// <summary>
    /// Car rectifier node.
    /// </summary>
    public class NodeRectifierCar : CanOpenNode
    {
        #region Visible Object Dictionary Entries

		/// <summary>
		/// Raw status word; every refresh, whether from a poll or from TPDO1, calls
		/// OnRefreshCarStatus to decode it into MyState.
		/// </summary>
		public Compas.CanOpen.OdEntUInt  OdCarStatus;
		public OdEntFloat OdVout;
        /// <summary>
        /// Stays null for RectCXRF48300W and RectCXRF48350W, as do OdFanspeed, OdPrating and
        /// OdEnergy, so callers must check for null.
        /// </summary>
        public OdEntFloat OdVin;
		public OdEntFloat OdIout;
		public OdEntFloat OdImax;
		public OdEntFloat OdPout;
		public OdEntFloat OdPmax;
		public OdEntFloat OdTamb;
		public OdEntFloat OdTmax;
		public Compas.CanOpen.OdEntUInt  OdFanspeed;
		public OdEntFloat OdPrating;
		public OdEntFloat OdEnergy;
		public Compas.CanOpen.OdEntUInt  OdServiceTime; 
		public Compas.CanOpen.OdEntUInt  OdThermalAging;
		public Compas.CanOpen.OdEntUInt  OdClearshorterror;
        public Compas.CanOpen.OdEntUInt OdRemoteOffByCAN;
        /// <summary>
        /// Created only for RectCAR30300TP; null for every other model.
        /// </summary>
        public Compas.CanOpen.OdEntUInt OdRangeRescueBranch;
		

        #endregion

		#region Status

		/// <summary>
		/// Decoded status flags; the alarm condition delegates below read these flags.
		/// </summary>
		public CarStatus MyState;

		#endregion

		#region Public Fields Getting Their values from Models/products

		/// <summary>
		/// Remains null if no product matches the software info; the model checks then compare
		/// unequal to the CXRF models, so every optional entry and alarm is created.
		/// </summary>
		public PellaNorRectifier MyProductRect;
		
		#endregion

        #region Static methods	

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            // Node ids above 100 are rejected at once; a software match accepts the node
            // otherwise.
            if (anode.MyNodeId > 100)
                return false;
            foreach (PellaNorRectifier pellaNor in PellaNors.ListProductRectifier)
            {
                if (anode.IsMatchingSoftwareOfProduct(pellaNor)) return true;   // the node is entirely identified
            }
            // Fallback for unidentified software: a non-LSS node with id 1 to 100 is still
            // accepted, e.g. id 5 passes while id 0 fails.
            return (anode.NodeIsNotLss && (anode.MyNodeId >= 1) && (anode.MyNodeId <= 100));
        }

        #endregion

        #region Public Methods	
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddToAlarmTable(Equipment equ)
        {
			// Alarm ids run from 10 to 15; the CXRF 48300W and 48350W models get only the
			// short-circuit alarm, id 11. Each condition delegate is evaluated later, not at
			// registration.
			if ((MyProductRect != PellaNors.RectCXRF48300W) && (MyProductRect != PellaNors.RectCXRF48350W))
			{
				new ElementAlarm(equ, 10u, CStr.Rect.ACHigh, SeverityType.Warning, 0, 0, AcConditions, "The AC input in too high");
			}
			new ElementAlarm(equ, 11u, CStr.Rect.ShortError, SeverityType.Major, 0, 0, ShortConditions, "A short circuit is present on the bus");
			if ((MyProductRect != PellaNors.RectCXRF48300W) && (MyProductRect != PellaNors.RectCXRF48350W))
			{
				new ElementAlarm(equ, 12u, CStr.Rect.FanError, SeverityType.Minor, 0, 0, FanConditions, "The FAN is defect");
				new ElementAlarm(equ, 13u, CStr.Rect.DeratingError, SeverityType.Minor, 0, 0, DeratingConditions, "The rectifier is in derating");
				new ElementAlarm(equ, 14u, CStr.Rect.ACDerating, SeverityType.Minor, 0, 0, AcDeratingConditions, "The rectifier is in AC derating");
				new ElementAlarm(equ, 15u, CStr.Rect.ThermalDerating, SeverityType.Minor, 0, 0, ThermalDeratingConditions, "The rectifier is in thermal derating");
			}
        }

		#endregion

		#region Constructor

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateMyRectifierModel()
        {
            // The first product whose software matches wins; with no match, MyProductRect keeps
            // its earlier value, which is null during construction.
            foreach (PellaNorRectifier pellaNor in PellaNors.ListProductRectifier)
            {
                if (pellaNor.SoftwareIsMatching(SwInfo))
                {
					MyProductRect = pellaNor;
                    return;
                }
            }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnRefreshCarStatus()
		{
			MyState.UpdateAll((int)OdCarStatus.Value);
			// On a DC or AC error, output current and power are forced to zero so they do not keep
			// their last measured values while the unit is faulted.
			if (MyState.DcError || MyState.AcError)
			{
				OdIout.CoEntValue = 0;
				OdPout.CoEntValue = 0;
			}
		}

        /// <summary>
        /// Constructor used for the rectifiers.
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NodeRectifierCar(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
			// Must exist before OdCarStatus is created, because its refresh callback dereferences
			// MyState.
			MyState = new CarStatus();
			
			#region Other Objects Init

			// Needs SwInfo from the base constructor, and must run before the model-dependent
			// entries below.
			UpdateMyRectifierModel();

			// 0x2000 and 0x2002 lie in the CANopen manufacturer-specific index range; the second
			// argument after the name is the subindex.
			OdCarStatus = new OdEntUInt(this, "Status", 0x2000, 1, 2, 5000)
			{
				OnRefreshedUintDelegate = OnRefreshCarStatus,
			};
			OdVout    = new OdEntFloat(this, "Vout", 0x2002, 1, 2, 60000, SomeDelegates.FloatDivideBy100FromUint16);
            if ((MyProductRect != PellaNors.RectCXRF48300W) && (MyProductRect != PellaNors.RectCXRF48350W))
            {
                OdVin = new OdEntFloat(this, "Vin", 0x2002, 6, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
            }
			OdIout = new OdEntFloat(this, "Iout", 0x2002, 7, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
			OdImax = new OdEntFloat(this, "Imax", 0x2002, 9, 2, 60000, SomeDelegates.FloatDivideBy100FromUint16);
			OdPout = new OdEntFloat(this, "Pout", 0x2002, 10, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
			OdPmax = new OdEntFloat(this, "Pmax", 0x2002, 11, 2, 60000, SomeDelegates.FloatDivideBy10FromUint16);
			OdTamb = new OdEntFloat(this, "T1", 0x2002, 12, 2, 60000, SomeDelegates.FloatDivideBy100Less60FromUint16);
			
			if ((MyProductRect != PellaNors.RectCXRF48300W) && (MyProductRect != PellaNors.RectCXRF48350W))
			{
				OdFanspeed = new Compas.CanOpen.OdEntUInt(this, "FanS", 0x2002, 17, 2, 60000);
				OdPrating = new OdEntFloat(this, "Prating", 0x2002, 18, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
				OdEnergy = new OdEntFloat(this, "EN", 0x2002, 19, 2, 120000, SomeDelegates.FloatDivideBy100FromUint16);
			}
			OdServiceTime = new Compas.CanOpen.OdEntUInt(this, "ST", 0x2002, 20, 4, 120000);
			OdThermalAging = new Compas.CanOpen.OdEntUInt(this, "TA", 0x2002, 21, 4, 120000);
			
			// Unnamed command entries under index 0x2008, used through Write rather than read for
			// display.
			OdClearshorterror = new Compas.CanOpen.OdEntUInt(this, "", 0x2008, 2, 1, 0);
            OdRemoteOffByCAN = new Compas.CanOpen.OdEntUInt(this, "", 0x2008, 3, 1, 0);
			
			if (MyProductRect == PellaNors.RectCAR30300TP)
			{
				OdRangeRescueBranch = new Compas.CanOpen.OdEntUInt(this, "", 0x2012, 32, 2, 60000);
			}

			Tpdo1 = new TpdoEnt(this, 1, 0)
			{
				OnReceivedPdo = delegate(byte[] thedata, byte len)
				{					
					// Only a 2-byte payload is decoded; any other length is ignored and the status
					// keeps its previous value.
					if (len == 2)
					{
						// Little-endian assembly: bytes {0x34, 0x12} give 0x12 * 256 + 0x34 =
						// 0x1234.
						OdCarStatus.NewRefresh(thedata[1] * 256u + thedata[0]);
					}
				}
			};
			
			#endregion
			
			// Set last, after every entry and the PDO handler exist.
			NodeFullyCreated = true;
			MyCanOpenNodeType = CanOpenNodeType.Rectifiers;
        }

		#endregion
		
		#region Public Methods For Rectifiers

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetRectiferRemoteOff(bool active)
        {
			// Once a write error has been recorded on this entry, further remote-off requests are
			// dropped without a retry.
			if (OdRemoteOffByCAN.WriteError)
			{
				return;
			}
			if (active)
			{
                // Turning remote-off on writes 2 for RectECOR1048TN and 0 for every other model;
                // turning it off writes 1 for all models.
                OdRemoteOffByCAN.Write((MyProductRect == PellaNors.RectECOR1048TN) ? 2u : 0u);
			}
			else
			{
				OdRemoteOffByCAN.Write(1);
			}
		}

        #endregion

        #region Delegates

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AcConditions()
        {
            // AC warning, general derating and AC derating alarms are suppressed while AcError is
            // set. Short, fan and thermal alarms follow their flags alone.
            return (MyState.AcWarning && (MyState.AcError == false));
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ShortConditions()
        {
            return (MyState.ShortError);
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool FanConditions()
        {
            return (MyState.FanError);
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool DeratingConditions()
        {
            return (MyState.DeratingError && (MyState.AcError == false));
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AcDeratingConditions()
        {
            return (MyState.AcDerating && (MyState.AcError == false));
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ThermalDeratingConditions()
        {
            return MyState.ThermalDerating;
        }

        #endregion
    }
}
