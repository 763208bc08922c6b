/*
 * Emulates a system made of several converters. The constructor builds one emulated converter per
 * requested count, and each is bound to the first CANopen bus and node list of the base system.
 * RefreshEmulation then refreshes every converter in index order.
 */
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.System
{
    public class EmulatedSystemConverter : EmulatedSystem
    {
        EmulatedConverterCordex[] m_ConvertersCordex;
        uint numberOfConverters;

        public EmulatedSystemConverter(CompasGlobals compasMonitoringGlobals, uint numberOfUccMCU, uint newNumberOfConverters)
            : base(compasMonitoringGlobals)
        {
            numberOfConverters = newNumberOfConverters;

            m_ConvertersCordex = new EmulatedConverterCordex[numberOfConverters];

            for (uint index = 0; index < numberOfConverters; index++)
            {
                // Converters are numbered from 1, so index 0 becomes converter 1; with three
                // converters the numbers are 1, 2 and 3.
                m_ConvertersCordex[index] = new EmulatedConverterCordex(_compasMonitoringGlobals, CanOpenList[0], ListOfCanOpenNodes, index + 1);
            }

        }

        public override void RefreshEmulation()
        {
            for(uint index = 0; index < numberOfConverters; index++)
            {
                m_ConvertersCordex[index].RefreshValues();
            }
        }
    }
}
