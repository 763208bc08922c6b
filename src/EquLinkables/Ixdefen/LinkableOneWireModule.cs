/*
 * Exposes a one-wire device's temperature and relative-humidity readings as data elements of this
 * module. At initialization, each reading found in the device's Datas map becomes an ElementData
 * with a fixed element id, a name parameterized by the module Id, a unit, and the device's entry
 * as its value source. A reading the device lacks simply gets no element.
 */
using ZalmeMex.Features.Strings;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.OneWire;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;

namespace ZalmeMex.EquLinkables.Ixdefen
{
    using CStr = ZalmeMex.Strings.CStr;
    public class LinkableOneWireModule : Elements.LinkableElements
    {
        public uint Id;
        OneWireDevice _oneWireDevice = null;

        /// <summary>
        /// Module number id (in the element names) and the device whose readings it shows (OneWireController).
        /// </summary>
        public LinkableOneWireModule(uint id, OneWireDevice oneWireDevice)
        {
            Id = id;
            _oneWireDevice = oneWireDevice;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitWithoutIdShifts()
        {
            // With no device there are no readings, so the module gets no data elements at all.
            if (_oneWireDevice == null) return;

            if (_oneWireDevice.Datas.ContainsKey(OneWireDevice.T))
            {
                IEntry entry = _oneWireDevice.Datas[OneWireDevice.T];
                // Temperature always takes element id 1, and the TemperatureModuleX text
                // parameterized with Id is passed both as the element name and as the fifth
                // argument.
                ElementData t = new ElementData(
                    this,
                    1,
                    StrPtrWithParams.New(CStr.Sensact.TemperatureModuleX, Id),
                    CStr.Sensact.TemperatureSensors,
                    StrPtrWithParams.New(CStr.Sensact.TemperatureModuleX, Id),
                    SomeEnum.Unit.DegreeCelcius,
                    entry,
                    RecordMode.EnabledByDefault,
                    ""
                );
                t.DataType = CStr.DataTypes.Temperature;
            }

            if (_oneWireDevice.Datas.ContainsKey(OneWireDevice.H))
            {
                IEntry entry = _oneWireDevice.Datas[OneWireDevice.H];
                // Humidity keeps id 2 even when the device has no temperature reading, so an
                // element's id does not depend on which other readings exist.
                ElementData h = new ElementData(
                    this,
                    2,
                    StrPtrWithParams.New(CStr.Sensact.RelativeHumidityModuleX, Id),
                    CStr.Sensact.HumiditySensor,
                    StrPtrWithParams.New(CStr.Sensact.RelativeHumidityModuleX, Id),
                    SomeEnum.Unit.Percent,
                    entry,
                    RecordMode.EnabledByDefault,
                    ""
                );
                h.DataType = CStr.DataTypes.RelativeHumidity;
            }
        }
    }
}
