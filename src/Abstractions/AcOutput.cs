/*
 * Holds the readings of an AC output port as references to entry objects: voltage, voltage between
 * phases, current, active and apparent power, frequency, power factor, saturation level and port
 * state. Each property is a plain getter and setter over its own field, with no checks or derived
 * values. A caller must assign an entry before reading it, or the getter returns null, since the
 * empty constructor sets none of them.
 */
using ZalmeMex.Entry;

// AC out module

namespace ZalmeMex.Abstractions
{
    public class AcOutput : IAcOutput
    {
        private IEntryFloat m_AcOutputVoltage;
        private IEntryFloat m_AcOutputVoltageBtwPhase;
        private IEntryFloat m_AcOutputCurrent;
        private IEntryFloat m_AcOutputPowerW;
        private IEntryFloat m_AcOutputPowerVA;
        private IEntryFloat m_AcOutputFrequency;
        private IEntryFloat m_AcOutputPowerFactor;
        private IEntryFloat m_AcOutputSaturationLevel;
        private IEntryEnum<EPortState> m_AcOutputPortState;

        
        public IEntryFloat AcOutputVoltage
        {
            get { return m_AcOutputVoltage; }
            set { m_AcOutputVoltage = value; }
        }

        /// <summary>
        /// Kept as a separate entry from AcOutputVoltage; nothing here computes one from the other.
        /// </summary>
        public IEntryFloat AcOutputVoltageBtwPhase
        {
            get { return m_AcOutputVoltageBtwPhase; }
            set { m_AcOutputVoltageBtwPhase = value; }
        }

        public IEntryFloat AcOutputCurrent
        {
            get { return m_AcOutputCurrent; }
            set { m_AcOutputCurrent = value; }
        }

       
        public IEntryFloat AcOutputPowerW
        {
            get { return m_AcOutputPowerW; }
            set { m_AcOutputPowerW = value; }
        }

        public IEntryFloat AcOutputPowerVA
        {
            get { return m_AcOutputPowerVA; }
            set { m_AcOutputPowerVA = value; }
        }

        public IEntryFloat AcOutputFrequency
        {
            get { return m_AcOutputFrequency; }
            set { m_AcOutputFrequency = value; }
        }
            
		/// <summary>
		/// Stored as its own entry rather than derived from AcOutputPowerW and AcOutputPowerVA.
		/// </summary>
		public IEntryFloat AcOutputPowerFactor
        {
            get { return m_AcOutputPowerFactor; }
            set { m_AcOutputPowerFactor = value; }
        }

		public IEntryFloat AcOutputSaturationLevel
        {
            get { return m_AcOutputSaturationLevel; }
            set { m_AcOutputSaturationLevel = value; }
        }

		public IEntryEnum<EPortState> AcOutputPortState
        {
            get { return m_AcOutputPortState; }
            set { m_AcOutputPortState = value; }
        }

        /// <summary>
        /// Unlike AcInput, this class has no PassiveSignConvention property, and construction
        /// leaves all entries unset.
        /// </summary>
        public AcOutput()
        {
        }
    }
}
