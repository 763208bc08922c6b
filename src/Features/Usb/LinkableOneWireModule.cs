/*
 * Publishes one-wire sensor readings as data elements of a linkable collection. Element 1 is a
 * temperature in degrees Celsius, created only if the device reports a T value. Element 2 is
 * relative humidity in percent, created only for an H value. Both are recorded by default and
 * labelled with the module Id.
 */
using System.IO.Ports;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Devices.Usb;
using ZalmeMex.Elements;
using ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Com;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Drawing;
using ZalmeMex.Features.Enums;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.WebSrv.RouteInfo;

namespace ZalmeMex.Features.Usb
{
	public class LinkableOneWireModule:LinkableCollectionWithSameStartId
	{
		public uint Id;
		private readonly OneWireDevice _oneWireDevice;
		protected override void InitWithoutIdShifts()
		{
			// With no device attached, no elements are created.
			if (_oneWireDevice == null)
				return;

			// The element numbers are fixed, so a humidity-only device exposes element 2 without
			// an element 1.
			if (_oneWireDevice.Datas.ContainsKey(OneWireDevice.T))
			{
				var e= _oneWireDevice.Datas[OneWireDevice.T];
				// TEMPERATURE
				var elec = new ElementData(this, 1, 
					StrPtrWithParams.New(CStrSensAct.TemperatureModuleX, Id),
					CStrSensAct.TemperatureSensors, 
					StrPtrWithParams.New(CStrSensAct.TemperatureModuleX, Id),
					Unit.DegreeCelsius, 
					e,
					RecordMode.EnabledByDefault
					);
				// The data type is assigned after construction because the constructor does not
				// take it.
				elec.DataType = InternalDataTypes.Temperature;
			}

			if (_oneWireDevice.Datas.ContainsKey(OneWireDevice.H))
			{
				var e = _oneWireDevice.Datas[OneWireDevice.H];
				// RELATIVE HUMIDITY
				var elec2 = new ElementData(this, 2, 
					StrPtrWithParams.New(CStrSensAct.RelativeHumidityModuleX, Id),
					CStrGeneric.Humidity, 
					StrPtrWithParams.New(CStrSensAct.RelativeHumidityModuleX, Id),
					Unit.Percent, 
					e,
					RecordMode.EnabledByDefault);
				elec2.DataType = InternalDataTypes.RelativeHumidity;
			}
		}

	}
}
