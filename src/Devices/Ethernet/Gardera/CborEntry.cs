/*
 * Wraps single CBOR values for a Gardera device as typed entries, each with an integer index and a
 * text key. When a converter is given, the constructor adds the entry to that converter's
 * DicoCbors under its index. A subclass reads the stored CBORObject as its own type and formats it
 * as text. An entry counts as valid only once a value has been stored.
 */
using System;
using PeterO.Cbor;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using cm = System.Runtime.CompilerServices;
using ZalmeMex.Helpers;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
	public abstract class CborEntry : CountObject, IEntry
	{
		/// <summary>
		/// Null until a value is stored; Valid and both typed Value getters depend on it.
		/// </summary>
		public CBORObject CborObject;
		Features.Strings.IStrPtr key;
		public int Index;
		public IStrPtr Key {
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get { return key; }
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			private set { key = value; }
		}
		public bool Valid { 
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get { return (CborObject != null); } 
		}

		public string ValueString {
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get { return GetString; } 
		}
		public abstract string GetString {get;}
		protected abstract object GetObject { get; }
		public object Obj {
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get { return GetObject; } 
		}
		[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
		protected CborEntry(GarderaConverter gardera, int index, string key)
		{
			this.Index=index;
			this.Key = InternalStr.New(key);
			if (gardera != null) gardera.DicoCbors.Add(index, this);
		}
	}
	public class CborEntryFloat : CborEntry, IEntryFloat
	{
		public string FormatString;
		[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
		public CborEntryFloat(GarderaConverter gardera, int index, string key) : base(gardera, index, key) {}
		public override string GetString {
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get { return Value.ToString(FormatString, Features.Strings.StringMgr.TheNumberFormat); }
		}
		protected override object GetObject
		{
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get{ return this.Value; }
		}
		public float Value {
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get { return (Valid ? this.CborObject.AsSingle() : 0); } 
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			set { CborObject = CBORObject.FromObject(value); }
		}
	}
	public class CborEntryUint : CborEntry, IEntryUInt
	{
		[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
		public CborEntryUint(GarderaConverter gardera, int index, string key) : base(gardera, index, key) {}
		public uint Value {
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get {
				if (Valid)
				{
					// A floating-point CBOR value is rounded to the nearest integer before the
					// cast, with halves going to the even neighbour, so 2.5 reads as 2 and 3.5 as
					// 4; any other type goes through AsUInt32.
					if (this.CborObject.Type == CBORType.FloatingPoint) return (uint)Math.Round(this.CborObject.AsSingle());
					else return this.CborObject.AsUInt32();
				}
				else return 0;
			}
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			set
			{
				// Each write replaces the value held, as a received value does.
				CborObject = CBORObject.FromObject((Int64)value);
			}
		}
		public override string GetString {
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get { return Value.ToString(); }
		}
		protected override object GetObject
		{
			[cm.MethodImpl(cm.MethodImplOptions.NoInlining)]
			get { return this.Value; }
		}
	}
}
