using System.Globalization;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Float entry that shows the value of an entry of another device of the inventory, named by
	/// the device key and the entry key. The entry it points to is looked up by
	/// FindInDeviceInventory; until it is found the value is NaN and the state Unknown.
	/// </summary>
	public class EntFloatPointer : IEntryFloat
	{
		public readonly string DeviceKey;
		public readonly string EntryKey;

		/// <summary>
		/// The entry pointed to; null until found.
		/// </summary>
		public IEntry EntryPointer;

		public EntFloatPointer (string deviceKey, string entryKey)
		{
			DeviceKey = deviceKey;
			EntryKey = entryKey;
		}

		/// <summary>
		/// Looks the entry up in the devices of the inventory; false while the device or its entry
		/// is not there.
		/// </summary>
		public bool FindInDeviceInventory (DeviceInventory inventory)
		{
			if (!inventory.Devices.Contains (DeviceKey))
				return false;
			IDevice dev = inventory.Devices [DeviceKey];
			IEntry entry;
			if (!dev.Entries.TryGetValue (EntryKey, out entry))
				return false;
			EntryPointer = entry;
			return true;
		}

		public float Value {
			get {
				IEntryFloat entFloat = EntryPointer as IEntryFloat;
				return entFloat == null ? float.NaN : entFloat.Value;
			}
		}

		public string ValueString {
			get { return EntryPointer == null ? float.NaN.ToString (CultureInfo.InvariantCulture) : EntryPointer.ValueString; }
		}

		public object Obj {
			get { return Value; }
		}

		public EEntState EntState {
			get { return EntryPointer == null ? EEntState.Unknown : EntryPointer.EntState; }
		}
	}
}
