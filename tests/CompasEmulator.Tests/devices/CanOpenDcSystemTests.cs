using System;
using System.Linq;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The CANopen DC system of site emulation 1 (MCU0948 + 4 x CAR0948 on the emulated CAN bus): the running
    /// version's DC system and rectifier proxies (EquipmentProxy/ProxyDcSystemCar, ProxyRectifierCar, made when
    /// the inventory links the discovered MCU and rectifier nodes) fill the DC system and its rectifiers with the
    /// values the emulated nodes send.
    /// </summary>
    [Collection("Program")]
    public class CanOpenDcSystemTests
    {
        private static float Value(Equipment equ, uint id)
        {
            ElementData data = equ == null ? null : equ.TableData.FirstOrDefault(d => d.Id == id);
            object value = data == null ? null : data.GetObject();
            return value is float ? (float)value : 0f;
        }

        [Fact]
        public void TheEmulatedCarDcSystemFillsItsDcSystemAndRectifiers()
        {
            CompasGlobals globals = null;
            Func<DcSystem> dcSystem = () =>
            {
                EnergySystem es = globals == null ? null : globals.Site.EnergySystem1;
                return es != null && es.DicoDCSystems.ContainsKey(1) ? es.DicoDCSystems[1] : null;
            };
            StartedProgram.Run(g => globals = g, () =>
            {
                DcSystem dc = dcSystem();
                return dc != null && dc.DicoOfRectifiers.Count == 4 && Value(dc, 11) > 0f
                       && dc.DicoOfRectifiers.Values.All(r => Value(r, 3) > 0f);
            });

            DcSystem dcs = dcSystem();
            Assert.NotNull(dcs);
            Assert.NotNull(dcs.ProxyDCSystemCar);
            // DC bus voltage (data 11) from the MCU, each rectifier's output voltage (data 3) from its node.
            Assert.InRange(Value(dcs, 11), 40f, 60f);
            Assert.Equal(4, dcs.DicoOfRectifiers.Count);
            Assert.All(dcs.DicoOfRectifiers.Values, r => Assert.InRange(Value(r, 3), 40f, 60f));
        }
    }
}
