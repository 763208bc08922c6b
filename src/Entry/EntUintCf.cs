using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Unsigned setting that only takes values within [Min, Max].
	/// </summary>
	public class EntUintCf : EntUInt, IEntryW, IEntryK, IMinMax
	{
		public uint Min;
		public uint Max;

		public EntUintCf (uint value, uint min, uint max)
			: base(value)
		{
			Min = min;
			Max = max;
		}

		public IStrPtr Key { get; set; }

		/// <summary>
		/// A setting of a device: keyed by its uid, it takes the place of an entry of the same key
		/// in the entries of the device.
		/// </summary>
		public EntUintCf (IDevice dev, string uid, uint value, uint min, uint max)
			: this(value, min, max)
		{
			Key = InternalStr.New (uid);
			if (dev != null) {
				if (dev.Entries.Contains (Key))
					dev.Entries.Remove (Key);
				dev.Entries.Add (this);
			}
		}

		public object MinObj {
			get { return Min; }
		}

		public object MaxObj {
			get { return Max; }
		}

		public bool Convert (string value, out uint converted)
		{
			converted = 0;
			return SomeFunctions.TryParseAndWriteUInt (value, ref converted, Min, Max);
		}

		public virtual SomeEnum.SetValueCode SetFromString (string value)
		{
			uint converted;
			if (Convert (value, out converted)) {
				Value = converted;
				return SomeEnum.SetValueCode.Ok;
			}
			return SomeEnum.SetValueCode.InvalidData.NotInValidRange (Min.ToString (CompasStaticVars.TheCultureInfo), Max.ToString (CompasStaticVars.TheCultureInfo));
		}

		public static EntUintCfK[] GetArrayEntUintCf (IDevice dev, string uidPrefix, uint[] vArray, uint vMin, uint vMax)
		{
			return EntUintCfK.GetArrayEntUintCf (dev, uidPrefix, vArray, vMin, vMax);
		}
	}
}
