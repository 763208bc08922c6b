/*
 * Holds the battery settings: charge limits, capacities and shunt ratings for up to three of each,
 * temperature bounds with hysteresis, and the discharging current threshold. The constructor sets
 * all three copies of each tripled value from one argument. Static factories provide a standard
 * set and a pair of low and high presets.
 */
namespace ZalmeMex.Models
{
    public   class ConfigBattery
    {
                public float PeukertNumber;
                public float ChLim1;
                public float ChLim2;
                public float ChLim3;
                public uint Capacity;
                public uint Capacity2;
                public uint Capacity3;
                public float TempLow;
                public float TempHigh;
                public float TempHysteresis;
                public float IsDischargingCurrent;
                public float IsDischargingCurrentHyst;
                public float  ShuntRatingAt60mV;
                public float Shunt2RatingAt60mV;
                public float Shunt3RatingAt60mV;
                /// <summary>
                /// Share of the capacity (%, 10..100) the autonomy estimation may use; by default 100 %
                /// (the help text of this setting in ProxyDcSystemRect).
                /// </summary>
                public float MaxDepthOfDischarge = 100;

        /// <summary>
        /// All three ChLim, Capacity and shunt rating fields get the same value, and PeukertNumber
        /// starts at 1.0. Callers have to set the numbered fields afterwards if they need different
        /// values.
        /// </summary>
        public ConfigBattery( float iChLim, uint capacity,
           float tempLow, float tempHigh,float tempHysteresis,
           float isDischargingCurrent, float isDischargingCurrentHyst, 
                    float shuntRatingAt60mV)
        {
            PeukertNumber = 1.0f;
            ChLim1 = iChLim;
            ChLim2 = iChLim;
            ChLim3 = iChLim;
            Capacity = capacity;
            Capacity2 = capacity;
            Capacity3 = capacity;
            TempLow = tempLow;
            TempHigh = tempHigh;
            TempHysteresis = tempHysteresis;
            IsDischargingCurrent = isDischargingCurrent;
            IsDischargingCurrentHyst = isDischargingCurrentHyst;
            ShuntRatingAt60mV = shuntRatingAt60mV;
            Shunt2RatingAt60mV = shuntRatingAt60mV;
            Shunt3RatingAt60mV = shuntRatingAt60mV;
        }

        public static ConfigBattery ConfStd
            (float ichMax, uint capacity, float isDischargingCurrent,
            float isDischargingCurrentHyst, float confShuntCurrentMax)
                  
        {
            // Fixes the temperature settings at TempLow 0, TempHigh 40 and TempHysteresis 2. The
            // remaining values come from the arguments.
            return new ConfigBattery(ichMax, capacity, 
                0, 40, 2,
                isDischargingCurrent, isDischargingCurrentHyst, confShuntCurrentMax);
        }

        /// <summary>
        /// Each read builds a new instance, so changing one copy does not affect later reads. Field
        /// by field, its values are at or below those of ConfStdMax.
        /// </summary>
        public static ConfigBattery ConfStdMin => new ConfigBattery (0.5f,3,-100,5,0,0,0,25);


        /// <summary>
        /// Each read of this property also returns a new instance.
        /// </summary>
        public static ConfigBattery ConfStdMax => new ConfigBattery(1000, 1000, 20, 100, 10, 1000, 50, 5000);





    }
}
