/*
 * Describes one device on an RS485 serial bus by driver number and bus address, and maps that
 * description to the serial manager, Modbus driver and device objects used to reach it. The same
 * values are loaded from and saved to XML attributes driver_id and address, under an element named
 * by Prefix. They are also written as a short Type(address,extra) config string.
 */
using System;
using System.Globalization;
using ZalmeMex.Devices.Rs485.ABB;
using ZalmeMex.Devices.Rs485.Schneider;
using ZalmeMex.Elements;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Inventory;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Strings;
using ZalmeMex.ModbusDevice;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.SerialBus
{
	public class DeviceInfoRs485 : DeviceInfo
	{
		public static string Prefix = "rs485";
		public byte Rs485Address;
		public byte DriverId;
		private string _linkedEquExtraInfo;

		/// <summary>
		/// Returns null when GetSerialMgr finds no manager for this DriverId.
		/// </summary>
		public IModbusDriver GetModbusDriver(CompasGlobals compasGlobals)
		{
			SerialMgr serialMgr = GetSerialMgr(compasGlobals);
			if (serialMgr != null)
			{
				return ModbusSerialDriver.CreateOrGetModbusMaster(serialMgr);

			}
			else
			{
				return null;
			}
		}

		public SerialMgr GetSerialMgr(CompasGlobals compasGlobals)
		{
			if (DriverId == 0)
			{
				// rs485 ch1 e connecté sur le prog
				return compasGlobals.SerialMgr;
			}
			else
			{
				// Other buses are separate features named from DriverId + 1, e.g. DriverId 10
				// looks up GetFeatureName(11); the as cast yields null when the feature is missing
				// or is not a SerialMgr.
				var drv = compasGlobals.FeatureMgr.GetCompasFeatureByName(SerialMgr.GetFeatureName(DriverId + 1u)) as SerialMgr;
				return drv;
			}

		}

		public string BusInfo
		{
			get
			{
				// A Type starting with SA is returned as the bus name itself; otherwise the label
				// comes from DriverId, and an unlisted ID gives an empty string.
				if (Type != null) {
					if (Type.StartsWith("SA")) {
						return Type;
					}
				}

				if (DriverId == 0) return "RS485-1";
				if (DriverId == 10) return "USB-RS485-1";
				if (DriverId == 11) return "USB-RS485-2";
				if (DriverId == 20) return "ETH-MODBUS-GW-1";
				if (DriverId == 21) return "ETH-MODBUS-GW-2";
				return "";
			}
		}


		public bool IsSamDriver()
		{
			// Checks SubType, whereas BusInfo checks Type.
			return SubType != null && SubType.StartsWith("SA");
		}

		public string LinkedEquExtraInfo
		{
			get { return _linkedEquExtraInfo; }
			set
			{
				_linkedEquExtraInfo = value;
				// EquPath is filled only when it is empty, so an existing path is never
				// overwritten.
				if (!string.IsNullOrEmpty(_linkedEquExtraInfo) && string.IsNullOrEmpty(EquPath))
				{
					// tmp patch to convert paths like 3:1 to ge:1
					EquPath = DeviceInventory.ConvertShortPathToFullPath(_linkedEquExtraInfo);
				}
			}
		}

		public string ToConfigString()
		{
			string additionnalParameters = "";
			if (!string.IsNullOrEmpty(LinkedEquExtraInfo))
			{
				additionnalParameters = "," + LinkedEquExtraInfo;
			}
			// E.g. Type PM9C, address 5 and extra info 3:1 give PM9C(5,3:1); without extra info
			// the result is PM9C(5).
			return Type + "(" + Rs485Address + additionnalParameters + ")";
		}

		public DeviceInfoRs485()
		{
		}

		public DeviceInfoRs485(byte driverId, byte address, string type, string subtype)
		{
			DriverId = driverId;
			Rs485Address = address;
			Type = type;
			SubType = subtype;
		}

		public override string TypePrefix
		{
			get
			{
				return DeviceInfoRs485.Prefix;
			}
		}

		public override bool LoadSpecificInfoFromXmlNode(System.Xml.XmlReader xmlReader)
		{
			try
			{
				LoadStdElements(xmlReader);
				uint tempDriverId = 0;
				String temp = xmlReader.GetAttribute("driver_id");
				// driver_id is optional and stays 0, the main bus, when absent; the accepted range
				// is 0 to 255.
				if (!string.IsNullOrEmpty(temp))
				{
					SomeFunctions.TryParseAndWriteUInt(temp, ref tempDriverId, 0, 255);
				}
				DriverId = (byte)tempDriverId;

				temp = xmlReader.GetAttribute("address");
				// address is mandatory and must be 1 to 255; a missing or out-of-range value makes
				// the load fail.
				if (String.IsNullOrEmpty(temp))
				{
					return false;
				}
				{
					uint address = 0;
					if (!SomeFunctions.TryParseAndWriteUInt(temp, ref address, 1, 255))
					{
						return false;
					}
					Rs485Address = (byte)address;
				}

				return true;
			}
			catch
			{
			}

			// Reached when any step throws; the exception is swallowed and reported only as false.
			return false;
		}

		public override bool SaveSpecificInfoToXmlNode(IDevice idev, System.Xml.XmlWriter xmlwriter)
		{
			xmlwriter.WriteStartElement(TypePrefix);
			SaveStdElements(idev, xmlwriter);
			// Invariant culture writes the numbers as plain digits, so LoadSpecificInfoFromXmlNode
			// can parse them back.
			AddAttribute(xmlwriter, "driver_id", DriverId.ToString(CultureInfo.InvariantCulture));
			AddAttribute(xmlwriter, "address", Rs485Address.ToString(CultureInfo.InvariantCulture));
			xmlwriter.WriteEndElement();
			return true;
		}

		/// <summary>
		/// The running RS485 meter of this type at this address (ModbusDevicePm9C,
		/// ModbusDeviceIem3150, read by the Modbus master thread); null for a type they do not
		/// cover (the inventory then logs it as unsupported).
		/// </summary>
		public Rs485ModbusDevice GetCorrespondingDevice(CompasGlobals compasMonitoringGlobals)
		{
			if (Type == "PM9C")
				return new ModbusDevicePm9C(this, compasMonitoringGlobals);
			if (Type == "IEM3150")
				return new ModbusDeviceIem3150(this, compasMonitoringGlobals);
			return null;
		}

		public SerialDevice GetCorrespondingDevice(CompasGlobals compasMonitoringGlobals,
			IModbusDriver aConode)
		{
			// This overload builds the device on a given Modbus driver and also handles B21, which
			// the other overload does not; any other type gives null.
			if (Type == "PM9C")
			{
				return new SerialModbusDeviceEnergyMeterPm9C(aConode, Rs485Address, compasMonitoringGlobals);
			}
			if (Type == "B21")
			{
				return new SerialModbusDeviceEnergyMeterB21(aConode, Rs485Address, compasMonitoringGlobals);
			}
			if (Type == "IEM3150") {
				return new SerialModbusDeviceEnergyMeterIem3150(aConode, Rs485Address, compasMonitoringGlobals);
			}
			return null;
		}
	}
}
