/*
 * Float view over the raw value, converted through OnGetSetDelegate. Without GetDelegate, reads
 * give 0; without SetDelegate, the Value setter does nothing. Update, UpdateFrom and EmulValue
 * call SetDelegate directly to set the raw value and mark it valid without sending it. Text uses
 * FormatString with StringMgr.TheNumberFormat.
 */
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using OdEnt = ZalmeMex.CanOpen.OdEnt; // the running entries and nodes (Features.CanOpen's are repeats, out)
using CanOpenNode = ZalmeMex.CanOpen.Nodes.CanOpenNode;
using StringMgr = ZalmeMex.Monitoring.CompasStaticVars; // the running version keeps the number format there
namespace ZalmeMex.Features.CanOpen.OdEntries
{
	public class OdEntFloat : OdEnt, IEntryFloatR, IEntryFloat, IEntryK, IEntry, IKey, IRefresh
	{
		public ZalmeMex.CanOpen.SomeDelegates.OdFloatDelegate OnGetSetDelegate;

		public OdEntFloat.OnReceivedDelegate OnReceived;

		/// <summary>
		/// Public format for GetString; "F1" renders 12.345 as "12.3".
		/// </summary>
		public string FormatString = "F1";

		public OdEntFloat(CanOpenNode canOpenNode, string key, ushort anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds, ZalmeMex.CanOpen.SomeDelegates.OdFloatDelegate anOnGetSet) : base(canOpenNode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds)
		{
			this.OnGetSetDelegate = anOnGetSet;
		}

		public float Value
		{
			get
			{
				if (this.OnGetSetDelegate.GetDelegate != null)
				{
					return this.OnGetSetDelegate.GetDelegate(base.CoEntValue);
				}
				return 0f;
			}
			set
			{
				if (this.OnGetSetDelegate.SetDelegate != null)
				{
					base.Write(this.OnGetSetDelegate.SetDelegate(value));
				}
			}
		}

		/// <summary>
		/// Needs SetDelegate set; same effect as EmulValue.
		/// </summary>
		public void Update(float avalue)
		{
			base.CoEntValue = this.OnGetSetDelegate.SetDelegate(avalue);
			this.Valid = true;
		}

		/// <summary>
		/// Only the validity is copied when the source is invalid. A valid source converts its
		/// value and marks it valid.
		/// </summary>
		public void UpdateFrom(IEntryFloat f)
		{
			if (f.EntState != EEntState.Valid)
			{
				this.Valid = false;
				return;
			}
			// Needs SetDelegate set, as in Update.
			base.CoEntValue = this.OnGetSetDelegate.SetDelegate(f.Value);
			this.Valid = true;
		}

		public override string GetString
		{
			get
			{
				// The value passes through GetDelegate first, so without it this shows 0
				// formatted.
				return this.Value.ToString(this.FormatString, StringMgr.TheNumberFormat);
			}
		}

		public override object GetObject
		{
			get
			{
				return this.Value;
			}
		}

		public float ObjFloat
		{
			get
			{
				return this.Value;
			}
		}

		public void EmulValue(float val)
		{
			base.CoEntValue = this.OnGetSetDelegate.SetDelegate(val);
			this.Valid = true;
		}

		public delegate void OnReceivedDelegate(float value);
	}
}
