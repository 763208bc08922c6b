using System;
using System.IO;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// Estimates battery state from the current history: discharged ampere-minutes, average
    /// current, remaining capacity in percent, and Peukert-corrected runtime.
    /// </summary>
    public class ElementBatteryCurrentAnalyser
	{
        // Data Members
        public float[] LastMinutesIbat; // to be replaced by point on the curve
        public float[] LastMinutesVbus; // to be replaced by point on the curve
        public float[] LastMinutesTemp; // to be replaced by point on the curve

        private DateTime _startTime;
        private int _totalMinutes;

        // Options as object attributes, to support etial changes.
        private float _batCapacity = 0;
        private readonly float _nInCn = 0;
        private float _peukert = 1.2f;

        /// <summary>
        /// Current record the analyser reads again at each Refresh (analyser made by a DC system
        /// proxy that refreshes it); null for the one-shot analyser of the other constructor.
        /// </summary>
        private readonly ElementDataRecord _currentRecord;

        /// <summary>
        /// Share of the capacity (%) the autonomy may use: 100 unless Refresh gives another.
        /// </summary>
        private float _maxDepthOfDischarge = 100;


        public float MinCurrentForChargedBattery = -2;
        public float MaxCurrentForChargedBattery = 2;
        public float TimeRequiredForBatteryCharged = 5;

        public float DischargedAminutes = 0;
        public float AverageAmps = 0;
        public float RemainingCapacity = 0;

        // WARNING DIFFERENT FROM OLDER : Totalminutes has been used not datetime !
        public ElementBatteryCurrentAnalyser(
            ElementDataRecord currentRecord,
            ElementDataRecord vbusRecord,
            ElementDataRecord tempRecord,
            DateTime startTime,
            float batCapacity,
            float nInCn,
            float peukert
            )
        {
            _startTime = new DateTime(0);
            _peukert = 1.2f;
            MinCurrentForChargedBattery = -2;
            MaxCurrentForChargedBattery = 2;
            TimeRequiredForBatteryCharged = 5;


            _batCapacity = batCapacity;
            _nInCn = nInCn;
            _peukert = peukert;

            try
            {
            

                _startTime = startTime;
                // A start time on or before 1900 means "unknown"; the whole recorded current
                // history is used in that case.
                if (_startTime <= new DateTime(1900,1,1))
                {
                    _totalMinutes = currentRecord.GetArrayDateTimeMinutesLength();
                }
                else
                {
                    TimeSpan ptime = DateTime.Now - _startTime;
                    _totalMinutes = (int)ptime.TotalMinutes;
                }
                // If the requested span is longer than the stored history, nothing is computed and
                // the public results keep their defaults.
                if (_totalMinutes > currentRecord.GetArrayDateTimeMinutesLength())
                    return;

                // Collect data !!! CURRENT NOT COMPENSATED FOR T° AND PEUKERT !!!! 
                float[] loadAmpsDataPSTime = currentRecord.GetArrayLastMinutes();
                float[] vbusDataPSTime = vbusRecord.GetArrayLastMinutes();
                float[] tempDataPSTime = tempRecord.GetArrayLastMinutes();

                LastMinutesIbat = new float[_totalMinutes+1];
                LastMinutesVbus = new float[_totalMinutes+1];
                LastMinutesTemp = new float[_totalMinutes+1];

                // fill this to use same chart functions
                for (int i = 0; i <= _totalMinutes; i++)
                {
                    if (loadAmpsDataPSTime.Length > i)
                        if (loadAmpsDataPSTime.Length != 0)
                            LastMinutesIbat[_totalMinutes - i] = (loadAmpsDataPSTime[loadAmpsDataPSTime.Length - i - 1]);

                    if (vbusDataPSTime.Length > i)
                        if (vbusDataPSTime.Length != 0)
                            LastMinutesVbus[_totalMinutes - i] = (vbusDataPSTime[vbusDataPSTime.Length - i - 1]);

                    if (tempDataPSTime.Length > i)
                        if (tempDataPSTime.Length != 0)
                            LastMinutesTemp[_totalMinutes - i] = (tempDataPSTime[tempDataPSTime.Length - i - 1]);
                }

                // Must run after the arrays are filled, because it reads LastMinutesIbat.
                this.UpdateVars();
                
            }
            catch (Exception ex)
            {
                // empty arrays would need to check for index errors
            }
        }

        /// <summary>
        /// Analyser that a DC system proxy keeps and refreshes: the battery current record and the
        /// rated discharge time in hours (nInCn, e.g. 10 for C10).
        /// </summary>
        public ElementBatteryCurrentAnalyser(ElementDataRecord currentRecord, float nInCn)
        {
            _currentRecord = currentRecord;
            _nInCn = nInCn;
        }

        /// <summary>
        /// The same for a C10 battery (nInCn 10, what the DC system proxies pass).
        /// </summary>
        public ElementBatteryCurrentAnalyser(ElementDataRecord currentRecord) : this(currentRecord, 10)
        {
        }

        /// <summary>
        /// The state of charge (%) from the last computation: the remaining capacity.
        /// </summary>
        public float CalculatedSoc
        {
            get { return RemainingCapacity; }
        }

        /// <summary>
        /// Computes again from the current record since startTime (on or before 1900: the whole
        /// history) with the battery given now. lastSlotMinutes is the part of a minute (0..1) the
        /// seconds recorded since the last minute slot stand for: that partly filled minute counts
        /// at the current of the newest minute, weighted by it.
        /// </summary>
        public void Refresh(DateTime startTime, float batCapacity, float peukert, float maxDepthOfDischarge, float lastSlotMinutes)
        {
            _batCapacity = batCapacity;
            _peukert = peukert;
            _maxDepthOfDischarge = maxDepthOfDischarge;
            _startTime = startTime;
            if (_startTime <= new DateTime(1900, 1, 1))
            {
                _totalMinutes = _currentRecord.GetArrayDateTimeMinutesLength();
            }
            else
            {
                _totalMinutes = (int)(DateTime.Now - _startTime).TotalMinutes;
            }
            if (_totalMinutes > _currentRecord.GetArrayDateTimeMinutesLength())
                return;

            float[] loadAmpsDataPSTime = _currentRecord.GetArrayLastMinutes();
            LastMinutesIbat = new float[_totalMinutes + 1];
            for (int i = 0; i <= _totalMinutes && i < loadAmpsDataPSTime.Length; i++)
            {
                LastMinutesIbat[_totalMinutes - i] = loadAmpsDataPSTime[loadAmpsDataPSTime.Length - i - 1];
            }
            this.UpdateVars();

            if (lastSlotMinutes > 0 && loadAmpsDataPSTime.Length > 0)
            {
                float newest = loadAmpsDataPSTime[loadAmpsDataPSTime.Length - 1];
                DischargedAminutes += (newest < 0 ? newest : newest * 0.95f) * lastSlotMinutes;
                if (DischargedAminutes >= 0)
                    RemainingCapacity = 100;
                else if (_batCapacity + (DischargedAminutes / 60) <= 0)
                    RemainingCapacity = 0;
                else
                    RemainingCapacity = 100 * (_batCapacity + (DischargedAminutes / 60)) / _batCapacity;
            }
        }

        public string GetSummary()
        {
            return string.Format("Battery: Remaining Capacity: {0}% - DischargedCap:  {1}Am", RemainingCapacity, DischargedAminutes);
        }

        /// <summary>
        /// Walks the minutes from oldest to newest. Once the current has stayed within the charged
        /// band for more than TimeRequiredForBatteryCharged minutes, the battery is treated as full
        /// and later minutes are not counted in avgMinutes.
        /// </summary>
        public void UpdateVars()
        {
            // Stats 
            float dischargedAminutes = 0;
            float nbChargedMinutes = 0;
            float avgMinutes = 0;

            for (int i = 0; i < LastMinutesIbat.Length; i++)
            {
                if (LastMinutesIbat[i] < MaxCurrentForChargedBattery &&
                    LastMinutesIbat[i] > MinCurrentForChargedBattery)
                    nbChargedMinutes++;
                else
                    nbChargedMinutes = 0;

                // Compute discharge only if last readings have no charge current
                if ((nbChargedMinutes > TimeRequiredForBatteryCharged))
                {
                    avgMinutes = 0;
                    dischargedAminutes = 0;
                }
                else
                {
                    // cnAh is the rated discharge current, capacity divided by the rated hours.
                    // For example, 100 Ah over 10 h gives 10 A.
                    float cnAh = _batCapacity/_nInCn;
                    // Peukert weighting. With 20 A, a rated current of 10 A and an exponent of
                    // 1.2, the result is 20*2^0.2, about 23 A.
                    float effectiveAmp =
                        (float) (LastMinutesIbat[i]*System.Math.Pow(System.Math.Abs(LastMinutesIbat[i]/cnAh), (_peukert - 1)));
                    if (effectiveAmp < 0)
                        dischargedAminutes += effectiveAmp;
                    else
                        dischargedAminutes +=
                            LastMinutesIbat[i]*0.95f; // Charging is not perfectly efficient => remove 5% (arbitrary)

                    avgMinutes++;
                }
            }

            // The full-battery state resets both the total and avgMinutes.
            DischargedAminutes = dischargedAminutes;
            // If no minute was counted, the average is zero.
            AverageAmps = avgMinutes > 0 ? dischargedAminutes/avgMinutes : 0;


            if (DischargedAminutes >= 0)
                RemainingCapacity = 100;
            else
            {
                // Ampere-minutes divided by 60 gives ampere-hours. For example, 100 Ah with -1800
                // A·min gives 70 Ah, which is 70%; the result is clamped at 0.
                if (_batCapacity + (DischargedAminutes/60) <= 0)
                    RemainingCapacity = 0;
                else
                    RemainingCapacity = 100*(_batCapacity + (DischargedAminutes/60))/_batCapacity;
            }
            
        }

        /// <summary>
        /// For dimensionning. Take into account Peukert law
        /// </summary>
        /// <returns>in Minutes</returns>
        public float GetAutonomyInMinutesAt(float loadCurrent)
        {
            float capacity = GetCapacityAt(loadCurrent);

            // Scales the Peukert capacity by the remaining percentage and divides by the load to
            // get hours. A negative or zero load gives a negative or infinite result.
            float usable = RemainingCapacity - (100 - _maxDepthOfDischarge);
            if (usable < 0) usable = 0;
            float retval = ((((capacity*usable)/100)/loadCurrent));

            return retval*60.0f;
        }

        public float GetCapacityAt(float loadCurrent)
        {
            // Capacity shrinks at loads above the rated current: 100 Ah, 10 h, exponent 1.2 at 20
            // A gives 100*0.5^0.2, about 87 Ah.
            return (float) (_batCapacity*System.Math.Pow(((_batCapacity/_nInCn)/loadCurrent), (_peukert - 1)));
        }

        public float GetFinalVoltage()
        {
            return LastMinutesVbus[LastMinutesVbus.Length-1];
        }

        public static string[] GetAvailableLogs()
        {
            string filename = CompasStaticVars.FlashPath + "\\records";
            if (Directory.Exists(filename))
                return Directory.GetFiles(filename);

            return null;
        }
	  }
}
