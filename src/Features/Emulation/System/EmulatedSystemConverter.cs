/*
 * Emulates a bank of EmulatedConverterCordex converters with node ids from 1 up to the requested
 * count, and refreshes each one on every RefreshEmulation.
 */
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedSystemConverter : EmulatedSystem
    {
        /// <summary>
        /// Fixed at construction and used as the loop bound both when the converters are created
        /// and when they are refreshed; zero gives an empty bank.
        /// </summary>
        private uint numberOfConverters;
        private EmulatedConverterCordex[] m_ConvertersCordex;

        public EmulatedSystemConverter(CompasGlobals compasGlobals, uint newNumberOfConverters) : base(compasGlobals)
        {
            this.numberOfConverters = newNumberOfConverters;
            this.m_ConvertersCordex = new EmulatedConverterCordex[this.numberOfConverters];
            for (uint i = 0; i < this.numberOfConverters; i++)
            {
                m_ConvertersCordex[i] = new EmulatedConverterCordex(CompasGlobals, 1 + i);
            }
        }

        public override void RefreshEmulation()
        {
            for (uint i = 0; i < this.numberOfConverters; i++)
            {
                m_ConvertersCordex[i].RefreshValues();
            }
        }
    }

}
