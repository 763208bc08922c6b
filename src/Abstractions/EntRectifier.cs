/*
 * Holds the measurement and state entries of a rectifier, grouping AC input readings and DC output
 * readings behind get/set properties that satisfy the AC-input and DC-output interfaces. Each
 * property only stores or returns the entry reference it is given, with no checks or conversion,
 * so every caller shares the entry objects a subclass assigns. The constructor sets nothing, so
 * all entries start null until a subclass fills them in.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    public abstract class EntRectifier : EntModulesEntries, IRectifier, IModuleEntries, IAcInput, IDcOutput
    {
        /// <summary>
        /// AC input entries follow; each backing field is read and written only through its
        /// matching property.
        /// </summary>
        private IEntryFloat acInputVoltage;

        private IEntryFloat acInputCurrent;

        private IEntryFloat acInputPowerW;

        private IEntryFloat acInputPowerVA;

        private IEntryFloat acInFrequency;

        /// <summary>
        /// The input side and output side each have a port state held as an EPortState enum entry
        /// rather than a float.
        /// </summary>
        private IEntryEnum<EPortState> acInputPortState;

        private IEntryEnum<EPortState> dcOutputPortState;

        private IEntryFloat dcOutputVoltage;

        private IEntryFloat dcOutputCurrent;

        private IEntryFloat dcOutputPowerW;

        private IEntryFloat dcOutputPowerWNominal;

        public IEntryFloat AcInputVoltage
        {
            get
            {
                return acInputVoltage;
            }
            set
            {
                // Assigning replaces the reference outright; null is accepted, and later reads
                // then return null.
                acInputVoltage = value;
            }
        }

        public IEntryFloat AcInputCurrent
        {
            get
            {
                return acInputCurrent;
            }
            set
            {
                acInputCurrent = value;
            }
        }

        public IEntryFloat AcInputPowerW
        {
            get
            {
                return acInputPowerW;
            }
            set
            {
                acInputPowerW = value;
            }
        }

        public IEntryFloat AcInputPowerVA
        {
            get
            {
                return acInputPowerVA;
            }
            set
            {
                acInputPowerVA = value;
            }
        }

        public IEntryFloat AcInFrequency
        {
            get
            {
                return acInFrequency;
            }
            set
            {
                acInFrequency = value;
            }
        }

        public IEntryEnum<EPortState> AcInputPortState
        {
            get
            {
                return acInputPortState;
            }
            set
            {
                acInputPortState = value;
            }
        }

        public IEntryEnum<EPortState> DcOutputPortState
        {
            get
            {
                return dcOutputPortState;
            }
            set
            {
                dcOutputPortState = value;
            }
        }

        public IEntryFloat DcOutputVoltage
        {
            get
            {
                return dcOutputVoltage;
            }
            set
            {
                dcOutputVoltage = value;
            }
        }

        public IEntryFloat DcOutputCurrent
        {
            get
            {
                return dcOutputCurrent;
            }
            set
            {
                dcOutputCurrent = value;
            }
        }

        public IEntryFloat DcOutputPowerW
        {
            get
            {
                return dcOutputPowerW;
            }
            set
            {
                dcOutputPowerW = value;
            }
        }

        public IEntryFloat DcOutputPowerWNominal
        {
            get
            {
                return dcOutputPowerWNominal;
            }
            set
            {
                dcOutputPowerWNominal = value;
            }
        }

        /// <summary>
        /// Returns true on every read and is not virtual, so no subclass can change it.
        /// </summary>
        public bool PassiveSignConvention => true;

        /// <summary>
        /// Being protected, only derived classes can construct this; it leaves every entry field
        /// null.
        /// </summary>
        protected EntRectifier()
        {
        }
    }
}
