/*
 * Holds the readings of an AC input port as references to entry objects: voltage, current, active
 * and apparent power, frequency and port state. Each property only stores and returns the
 * reference it was given, with no checks or conversion. Every entry therefore stays null until a
 * caller assigns it, since the constructor sets nothing.
 */
using System;
using ZalmeMex.Entry;
using ZalmeMex.Abstractions;

// AC in module

namespace ZalmeMex.Abstractions
{
    public class AcInput : IAcInput
    {
        private IEntryFloat m_AcInputVoltage;
        private IEntryFloat m_AcInputCurrent;
        private IEntryFloat m_AcInputPowerW;
        private IEntryFloat m_AcInputPowerVA;
        private IEntryFloat m_AcInFrequency;
        private IEntryEnum<EPortState> m_AcInputPortState;

        public IEntryFloat AcInputVoltage
        {
            get { return m_AcInputVoltage; }
            set { m_AcInputVoltage = value; }
        }

      

        public IEntryFloat AcInputCurrent
        {
           get { return m_AcInputCurrent; }
           set { m_AcInputCurrent = value; }
        }

       
        public IEntryFloat AcInputPowerW
        {
            get { return m_AcInputPowerW; }
            set { m_AcInputPowerW = value; }
        }

       

        public IEntryFloat AcInputPowerVA
        {
            get { return m_AcInputPowerVA; }
            set { m_AcInputPowerVA = value; }
        }

       
        public IEntryFloat AcInFrequency
        {
            get { return m_AcInFrequency; }
            set { m_AcInFrequency = value; }
        }

        public IEntryEnum<EPortState> AcInputPortState
        {
            get { return m_AcInputPortState; }
            set { m_AcInputPortState = value; }
        }

        /// <summary>
        /// Fixed at true with no setter, so unlike the entries above it cannot be changed for a
        /// given instance.
        /// </summary>
        public Boolean PassiveSignConvention
        {
            get { return true; }
        }

        /// <summary>
        /// Leaves every entry null; callers fill them in through the setters.
        /// </summary>
        public AcInput()
        {
        }
    }
}
