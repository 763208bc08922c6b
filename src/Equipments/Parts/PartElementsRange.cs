/*
 * Holds the start numbers of separate id ranges for shunts, LVDs, batteries, buses, temperature
 * sensors and digital inputs; the default constructor spaces them 1000 apart, with buses (12000)
 * placed before batteries (13000).
 */
using ZalmeMex.Models;

namespace ZalmeMex.Equipments.Parts
{
    public class PartElementsRange
    {
        /// <summary>
        /// Neither constructor sets this, so it stays 0 unless assigned.
        /// </summary>
        public uint MaxElementCount { get; set; }
        public uint ShuntStartPoint { get; set; }
        public uint LvdStartPoint { get; set; }
        public uint BatteryStartPoint { get; set; }
        public uint BusStartPoint { get; set; }
        public uint TemperatureSensorStartPoint { get; set; }
        public uint DigitalInput { get; set; }

        public PartElementsRange(uint shunt, uint lvd, uint battery, uint bus, uint tempSens, uint digitIn)
        {
            ShuntStartPoint = shunt;
            LvdStartPoint = lvd;
            BatteryStartPoint = battery;
            BusStartPoint = bus;
            TemperatureSensorStartPoint = tempSens;
            DigitalInput = digitIn;
        }

        public PartElementsRange() : this(10000, 11000, 13000, 12000, 14000, 15000) {}
    }
}
