/*
 * Keeps the history of one element's value at four resolutions: raw floats for seconds, and
 * time-stamped average, minimum and maximum slots for minutes, hours and days, each queue bounded
 * by its own size. ShiftSeconds samples RelatedData into the second queue, and ShiftMinutes,
 * ShiftHours and ShiftDays each condense 60 seconds, 60 minutes or 24 hours of the finer queue
 * into one slot of the coarser one, refusing to run until that many are queued, so they form one
 * chain. ShiftSeconds and ShiftMinutes also share a counter of seconds since the last minute slot.
 * The constructor sets default sizes, lets the database's configuration string override them, and
 * only then builds the queues. The history is served as statistics, as arrays, through RestGet and
 * as XML that LoadFromXml reads back, and several methods fill it with emulated values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using ZalmeMex.Monitoring;

namespace ZalmeMex.Elements
{
    // contains an element data and her records
    // for ex a gauge or a counter that are LastSeconds, LastMinutes, LastHours etc...
    // this provide all the time records of this values
    public class ElementDataRecord
    {
        /// <summary>
        /// A new, empty record sample.
        /// </summary>
        public static DateAvMinMax FactoryDateAvMinMax()
        {
            // Returns the struct's default value, with a zero time stamp and a zero average,
            // minimum and maximum.
            return new DateAvMinMax();
        }

        // pointer to the related element data 
        public ElementData RelatedData;
        
        // the number of records for each unit
        private int _sizeLastSeconds;
        private int _sizeLastMinutes;
        private int _sizeLastHours;
        private int _sizeLastDays;

        // last seconds float updated every second
        public QueueOfFloat LastSeconds;

        // last minutes 
        public QueueOfDateAvMinMax LastMinutes;

        // last hours 
        public QueueOfDateAvMinMax LastHours;

        // last Days 
        public QueueOfDateAvMinMax LastDays;

        /// <summary>
        /// The record's configuration (its sizes and its configuration text), which the running record holds itself.
        /// </summary>
        public ElementDataRecord DataRecordConf { get { return this; } }

        /// <summary>
        /// The number format the records write their values in (two decimals, as FastFloatToString writes them).
        /// </summary>
        public string GetFormat()
        {
            // Matches the "F2" that FastFloatToString passes, so a caller formatting with this
            // gets the same two-decimal text as the XML export; changing one without the other
            // makes them disagree.
            return "F2";
        }



        /// <summary>
        /// Read-only views of the sizes, which change only through Init, UpdateParamWithConfString
        /// and ReInitLength. Each is the most entries its queue keeps once EnqueueAndReduceTo,
        /// CheckQueueSizes or CheckEmulatedQueueSize has trimmed it, while the emulation methods
        /// enqueue past it until one of those checks runs.
        /// </summary>
        public int SizeLastSeconds { get { return _sizeLastSeconds; } }
        public int SizeLastMinutes { get { return _sizeLastMinutes; } }
        public int SizeLastHours { get { return _sizeLastHours; } }
        public int SizeLastDays { get { return _sizeLastDays; } }

        // pointer to the element data base
        // for help that is also avaible from RelatedData.RelatedDataBase
        public ElementDataBase RelatedDataBase;

        // random generator used by the emulation
        public Random Arand;

        // everything is initialized from the database
        public void Init()
        {
            // size record array would be set acording to values from dataBase RecordConfString
            _sizeLastSeconds = 120;  
            // The defaults give 120 entries of seconds and of minutes, 48 of hours and 366 of
            // days; only the sizes are set here, and the queues themselves are built later by
            // Init2.
            _sizeLastMinutes = 120;  
            _sizeLastHours = 48;    
            _sizeLastDays = 366;        
        }

        // everything is initialized from the database
        public void Init2()
        {
            // Builds the four queues from whatever sizes stand now, so it must run after Init and
            // after any configuration string; calling it again replaces the queues and drops all
            // history held in the old ones. SizeLastDays on the last line reads the same field as
            // the others.
            LastSeconds = new QueueOfFloat(_sizeLastSeconds);
            LastMinutes = new QueueOfDateAvMinMax(_sizeLastMinutes);
            LastHours = new QueueOfDateAvMinMax(_sizeLastHours);
            LastDays = new QueueOfDateAvMinMax(SizeLastDays);
        }

        // constructor
        public ElementDataRecord(ElementDataBase dataBase, List<ElementDataRecord> elementDataRecords)
        {
            // Arand is created once here, so all later emulation calls draw from one random
            // sequence instead of reseeding each time.
            Arand = new Random();
            Init();
            // The record is added to the caller's list before its queues exist, so the list can
            // hold it while LastSeconds and the others are still null; RelatedDataBase must be set
            // before the configuration string is read below.
            elementDataRecords.Add(this);
            RelatedDataBase = dataBase;  // do it before Init2 cause some information will be got there
            // configuratoin of this record is done by the element data base
            // call after initialisation
            // to adjust size from database example lastHours
            if (RelatedDataBase.RecordConf != "")
            {
                // A non-empty RecordConf overrides the defaults before the queues are built: with
                // "s300,d30", if TryParseAndWriteUInt accepts both numbers, the queues are built
                // for 300 seconds, 120 minutes, 48 hours and 30 days.
                UpdateParamWithConfString(RelatedDataBase.RecordConf);
            }
            Init2();
        }

        // Reinitialize capacity of queues of the history
        // example Seconds queue capacity
        /// <summary>
        /// Drops the oldest samples of each queue beyond its size.
        /// </summary>
        public void CheckQueueSizes()
        {
            // Only trims: a queue shorter than its size is left as it is, so raising a size with
            // ReInitLength makes room for later samples without adding any.
            ReduceTo(LastSeconds, _sizeLastSeconds);
            ReduceTo(LastMinutes, _sizeLastMinutes);
            ReduceTo(LastHours, _sizeLastHours);
            ReduceTo(LastDays, _sizeLastDays);
        }

        /// <summary>
        /// LastSeconds and the minute, hour and day queues are all accepted here as QueueSafe of
        /// their element type. Dequeue takes from the head, the earliest enqueued entry, so the
        /// newest samples survive; a size of zero or less empties the queue.
        /// </summary>
        static void ReduceTo<T>(QueueSafe<T> queue, int size)
        {
            while (queue.Count > size)
            {
                queue.Dequeue();
            }
        }

        /// <summary>
        /// Empties the second, minute, hour and day history.
        /// </summary>
        public void ClearAllQueues()
        {
            // Only the samples go; the sizes and the minute-shift second counter stay as they are.
            LastSeconds.Clear();
            LastMinutes.Clear();
            LastHours.Clear();
            LastDays.Clear();
        }

        /// <summary>
        /// Stores the four sizes without the range handling UpdateParamWithConfString applies. The
        /// queues keep their entries until the next EnqueueAndReduceTo or CheckQueueSizes trims
        /// them to the new sizes, while GetRecordConfString reports the new values at once.
        /// </summary>
        public void ReInitLength(int sizeSecond, int sizeMinutes, int sizeHours, int sizeDay)
        {
            _sizeLastSeconds = sizeSecond;
            _sizeLastMinutes = sizeMinutes;
            _sizeLastHours = sizeHours;
            _sizeLastDays = sizeDay;
        }

        // Statistic of a period
        public class Statistic
        {
            /// <summary>
            /// Minimum starts at the largest float and Maximum at the most negative one, so the
            /// first sample compared replaces both; when GetStatistics sees fewer than two values,
            /// these starting values come back unchanged with QueueLength 0 and Average 0.
            /// </summary>
            public Statistic()
            {
                QueueLength = 0;
                Average = 0.0f;
                EcartType = 0.0f;
                Minimum = float.MaxValue;
                Maximum = float.MinValue;
            }
            public float Average;
            /// <summary>
            /// EcartType holds the population standard deviation: GetStatistics divides the squared
            /// deviations by the count, not by the count minus one.
            /// </summary>
            public float EcartType;

            public float Minimum;
            public float Maximum;
            public int QueueLength;  // length of the queue used
        }

        // get the statistics for a record
        public Statistic GetStatistics(string period)
        {
            // several code for performance optimization
            if (period == "second") 
            {
                // The period text must match exactly and in lower case. Seconds use the raw
                // values; minutes, hours and days use only the average of each slot, so Minimum
                // and Maximum here are the lowest and highest averages, not the stored minima and
                // maxima.
                return GetStatistics(LastSeconds.ToArray()); 
            }
            else if (period == "minute")
            {
                return GetStatistics(LastMinutes.AverageArray); 
            }
            else if (period == "hour")
            {
                return GetStatistics(LastHours.AverageArray);
            }
            else if (period == "day")
            {
                return GetStatistics(LastDays.AverageArray);
            }
            // Any other period, such as "seconds" or "Day", returns null instead of an empty
            // Statistic, so callers must test the result.
            return null;
        }


        // handle rest request GET sent to the parent pointer to the upper ElementData UpData Method
        public SomeEnum.SetValueCode RestGet(string subElement, ref string value)
        {            
            // Name, group, subgroup and unit come from RelatedData, which must be set here, while
            // the XML export takes id, name and groups from RelatedDataBase. A known sub-element
            // writes value and returns Ok; any other returns NotFound and leaves value as it was.
            switch (subElement)
            {                                           
                case "name":
                    {
                        value = RelatedData.Name;
                        break;
                    }
                case "group":
                    {
                        value = RelatedData.Group;
                        break;
                    }
                case "subgroup":
                    {
                        value = RelatedData.Subgroup;
                        break;
                    }
                case "unit":
                    {               
                        value = SomeEnum.UnitToString(RelatedData.Unit);
                        break;
                    }
                case "value":
                case "":  // to be compatible when das request a parameter without subelement
                    {
                        // Builds a complete standalone XML document around one data_record
                        // element. The default RecordResolutionsToGet turns on all four
                        // resolutions, so the reply carries the whole history; because the writer
                        // targets a StringWriter, the declaration names UTF-16 as the encoding.
                        StringWriter stringWriter = new StringWriter();
                        XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter) { Formatting = Formatting.Indented };
                        xmlWriter.WriteStartDocument(true);
                        AddXmlText(xmlWriter, new RecordResolutionsToGet());
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();
                        // Close also closes the StringWriter, but its text stays readable, so
                        // ToString after it still returns the full document.
                        xmlWriter.Close();
                        value = stringWriter.ToString();
                        break;
                    }
                    
                default:
                    {
                        return SomeEnum.SetValueCode.NotFound;
                    }
            }
            return SomeEnum.SetValueCode.Ok;
        }

        // Compute statistic on the records
        Statistic GetStatistics(float[] aQueue)  
        {
            // Makes two passes over the array: the first sums the values and tracks the extremes,
            // the second sums squared distances from the average. Example {2, 4, 6}: a sum of 12
            // over 3 values gives Average 4, Minimum 2 and Maximum 6; the squared distances 4 + 0
            // + 4 = 8, divided by 3 and rooted, give EcartType of about 1.633.
            Statistic statistic = new Statistic();
            if (aQueue == null) 
            {
                // A null array gives the default Statistic rather than null.
                return statistic; 
            }
            int queueLength = aQueue.Length;

            float sum = 0.0f;
            int i = 0;
            lock (aQueue)
            {
                if (aQueue.Length > 1)  // without this test there is an exception caused by Math.Sqrt on a negative values (cause by approximations)
                {
                    foreach (float record in aQueue)
                    {
                        float f = record;
                        sum += f;
                        i++;
                        if (f > statistic.Maximum)
                        { statistic.Maximum = f; }
                        if (f < statistic.Minimum)
                        { statistic.Minimum = f; }
                        if (i > queueLength)
                        { break; }
                    }
                    // Here i equals the number of values read, so the average divides by the true
                    // count.
                    statistic.Average = sum / i;
                    statistic.QueueLength = i;

                    sum = 0.0f;
                    foreach (float record in aQueue)
                    {
                        float f = record;
                        sum += (f - statistic.Average) * (f - statistic.Average);
                        // i counts down from the count as each value is used and does not go below
                        // zero within the array, so all values take part; with three values i goes
                        // 2, 1, 0.
                        i--;
                        if (i < 0)
                        { break; }
                    }

                    // Dividing by QueueLength, the count from the first pass, gives the population
                    // deviation.
                    statistic.EcartType = (float)Math.Sqrt(sum / statistic.QueueLength);
                }
            }
            return statistic;

        }

        // configuration string looks like 
        // ",s300,m120,h460,d500,"
        // example
        public void UpdateParamWithConfString(string recConfgString)
        {
            // Splits on commas only. Empty pieces from leading, trailing or doubled commas start
            // with none of the four letters and are ignored, as is any piece with another first
            // letter. The letters are case-sensitive and a later piece for the same unit wins, so
            // "s300,s200" leaves 200 seconds if both parse. A piece TryParseAndWriteUInt rejects
            // leaves that size as it was. Only the sizes change: queues already built by Init2 are
            // trimmed to new sizes at their next EnqueueAndReduceTo.
            string[] resultts = recConfgString.Split(",".ToCharArray());
            if (resultts.Length > 0)
            {
                for (int i = 0; i < resultts.Length; i++)
                {
                    if (resultts[i].StartsWith("s"))
                    {
                        uint value = 0;
                        // Substring(1) drops the unit letter. The two numbers passed after value
                        // differ by unit (120 and 10000 for seconds and minutes, 48 for hours, 10
                        // for days), and the size is taken only when the call returns true.
                        if (SomeFunctions.TryParseAndWriteUInt(resultts[i].Substring(1), ref value, 120, 10000))
                        {
                            _sizeLastSeconds = (int)value;
                        }
                    }
                    else if (resultts[i].StartsWith("m"))
                    {
                        uint value = 0;
                        if (SomeFunctions.TryParseAndWriteUInt(resultts[i].Substring(1), ref value, 120, 10000))
                        {
                            _sizeLastMinutes = (int)value;
                        }
                    }
                    else if (resultts[i].StartsWith("h"))
                    {
                        uint value = 0;
                        if (SomeFunctions.TryParseAndWriteUInt(resultts[i].Substring(1), ref value, 48, 10000))
                        {
                            _sizeLastHours = (int)value;
                        }
                    }
                    else if (resultts[i].StartsWith("d"))
                    {
                        uint value = 0;
                        if (SomeFunctions.TryParseAndWriteUInt(resultts[i].Substring(1), ref value, 10, 10000))
                        {
                            _sizeLastDays = (int)value;
                        }
                    }                    
                }
            }
        }

        // configuration from the element data base
        public string GetRecordConfString()
        {
            // Writes the sizes in the same letter-and-number form that UpdateParamWithConfString
            // reads, without the outer commas. The defaults give "s120,m120,h48,d366", which reads
            // back to the same four sizes when each number is accepted.
            return "s" + _sizeLastSeconds + ",m" + _sizeLastMinutes + ",h" + _sizeLastHours + ",d" + _sizeLastDays;
        }

        // Shift Seconds : each second we add the current value
        public void ShiftSeconds()
        {
            // RelatedData is set from outside; while it is null or disabled, no sample is taken
            // and the minute counter does not move.
            if (RelatedData == null)
            { return; }
            if (RelatedData.Disabled)
            { return; }

            try
            {
                object theObject = RelatedData.GetObject();
                // A null object adds no sample and leaves the counter as it is.
                if (theObject != null)
                {
                    // The unboxing cast accepts only a boxed float; any other boxed type, such as
                    // an int or a double, throws InvalidCastException, which the empty catch
                    // swallows, so that second is skipped without a sample.
                    float f = (float)theObject;
                    if (float.IsNaN(f))
                    {
                        // NaN is stored as 0, so averages and statistics built later do not turn
                        // into NaN.
                        f = 0;
                    }
                    LastSeconds.EnqueueAndReduceTo(f, _sizeLastSeconds);
                    // Counted only after a sample was really enqueued; ShiftMinutes resets it and
                    // GetMinuteEquivalentOfLastSecondsSincLastShift reads it.
                    _secondsSinceLastMinuteShift++;
                }
            }
            catch
            {   
            }
        }

        // Shift minutes : each minute we add the average of last 60 seconds
        public void ShiftMinutes(DateTime lastMinuteDateTime)
        {
            if (RelatedData == null)
            { return; }
            if (RelatedData.Disabled)
            { return; }

            // Needs at least 60 queued seconds. Before that, no minute slot is made and the
            // counter keeps growing, so for the first minute after start or after ClearAllQueues
            // no minute appears.
            if (LastSeconds.Count < 60)
            { return; } // not enouth value
            // The slot is stamped with the given time and built by LastSeconds from the count 60;
            // the seconds stay in LastSeconds, which is only trimmed to its own size.
            DateAvMinMax theDateAvMinMax = LastSeconds.GetDateMinMaxAv(lastMinuteDateTime, 60);           
            LastMinutes.EnqueueAndReduceTo(theDateAvMinMax, _sizeLastMinutes);
            _secondsSinceLastMinuteShift = 0;
        }

        /// <summary>
        /// Seconds recorded since the last minute was built (ShiftMinutes).
        /// </summary>
        private int _secondsSinceLastMinuteShift;

        /// <summary>
        /// The part of a minute the seconds recorded since the last minute slot stand for (0..1),
        /// the length of the partly filled slot the battery analyser weights.
        /// </summary>
        public float GetMinuteEquivalentOfLastSecondsSincLastShift()
        {
            // Example: 45 seconds since the last minute slot give 0.75; 90 seconds, when a minute
            // shift was skipped for lack of seconds, are capped at 60 and give 1.0; right after a
            // shift it returns 0.
            return Math.Min(_secondsSinceLastMinuteShift, 60) / 60f;
        }

        // simulation of an enery meter : day or evening records
        public void EmulateEnergyMeterCounter()
        {
            // Emulates a counter that only rises: each slot starts where the previous one ended
            // and adds 70 plus Next(10), which is 0 to 9, so between 70 and 79. Example: a start
            // of 500 and a draw of 3 give Min 500, Max 573 and Average 536.5, and the next slot
            // starts at 573. Hours and days each start from their own random value below 10000.
            DateTime TheDateTime = DateTime.Now;
            // The LastHours lock is held for both loops, including the writes to LastDays. Samples
            // are appended to any already queued and are not trimmed, so CheckEmulatedQueueSize is
            // what brings the queues back to size.
            lock (LastHours)
            {

                float Temp = Arand.Next(10000);
                for (int i = 0; i < _sizeLastHours; i++)
                {
                    DateAvMinMax DateAvMinMax;
                    // i = 0 stamps now minus the full size in hours and the last i stamps one hour
                    // ago, so the newest emulated slot is an hour old and the stamps rise in queue
                    // order.
                    DateAvMinMax.Time = TheDateTime.AddHours(-_sizeLastHours + i);
                    float ATemp = Temp + 70 + Arand.Next(10);
                    DateAvMinMax.Average = (Temp + ATemp) / 2.0f;
                    DateAvMinMax.Min = Temp;
                    DateAvMinMax.Max = ATemp;
                    Temp = ATemp;
                    LastHours.Enqueue(DateAvMinMax);
                }

                Temp = Arand.Next(10000);
                for (int i = 0; i < _sizeLastDays; i++)
                {
                    DateAvMinMax DateAvMinMax;
                    DateAvMinMax.Time = TheDateTime.AddDays(-_sizeLastDays + i);
                    float ATemp = Temp + 70 + Arand.Next(10);
                    DateAvMinMax.Average = (Temp + ATemp) / 2.0f;
                    DateAvMinMax.Max = ATemp;
                    DateAvMinMax.Min = Temp;
                    Temp = ATemp;
                    LastDays.Enqueue(DateAvMinMax);
                }
            }
        }

        // used to emulate
        public void EmulateDaysFromFloatArrays(float [] value, float [] valueMin, float[] valueMax)
        {
            // The three arrays are read at the same index, so valueMin and valueMax must be at
            // least as long as value or the loop throws. Stamps start at now minus the day size
            // whatever the array length: with 366 days and 10 values, the slots fall 366 to 357
            // days back.
            lock (LastDays)
            {
                var dt = DateTime.Now;
                for (int i = 0; i < value.Length; i++)
                {
                    DateAvMinMax DateAvMinMax;
                    DateAvMinMax.Time = dt.AddDays(-_sizeLastDays + i);
                    DateAvMinMax.Average = value[i];
                    DateAvMinMax.Max = valueMax[i];
                    DateAvMinMax.Min = valueMin[i];
                    LastDays.Enqueue(DateAvMinMax);
                }
            }
        }

        // simulation of an enery meter : bus voltage and frequency
        public void EmulateBusVoltage()  // for voltage
        {
            // Draws _sizeLastDays / 15 random day indices between 0 and _sizeLastDays - 2 and
            // keeps only distinct ones, so 366 days give at most 24 dip days and fewer than 15
            // days give none. Dip days hold average 52.5, minimum 47 and maximum 54; every other
            // day, hour, minute and second holds a flat 54.
            List<int> l = new List<int>();
            // Uses a new Random of its own rather than Arand, and holds no lock while appending;
            // the queues are not trimmed here.
            Random r = new Random();
            DateTime dt = DateTime.Now;
            for (int i = 0; i < _sizeLastDays / 15; i++)
            {
                int resulttt = r.Next(_sizeLastDays - 1);
                if (!l.Contains(resulttt))
                {
                    l.Add(resulttt);
                }
            }
            for (int i = 0; i < _sizeLastDays; i++)
            {
                DateAvMinMax DateAvMinMax;
                DateAvMinMax.Time = dt.AddDays(-_sizeLastDays + i);
                if (l.Contains(i))
                {
                    DateAvMinMax.Average = 52.5f;
                    DateAvMinMax.Min = 47;
                    DateAvMinMax.Max = 54;
                }
                else
                {
                    DateAvMinMax.Average = 54;
                    DateAvMinMax.Min = 54;
                    DateAvMinMax.Max = 54;
                }
                LastDays.Enqueue(DateAvMinMax);
            }
            for (int i = 0; i < _sizeLastHours; i++)
            {
                DateAvMinMax DateAvMinMax;
                DateAvMinMax.Time = dt.AddHours(-_sizeLastHours + i);
                DateAvMinMax.Average = 54.0f;
                DateAvMinMax.Max = 54.0f;
                DateAvMinMax.Min = 54.0f;
                LastHours.Enqueue(DateAvMinMax);
            }
            for (int i = 0; i < _sizeLastMinutes; i++)
            {
                DateAvMinMax DateAvMinMax;
                DateAvMinMax.Time = dt.AddMinutes(-_sizeLastMinutes + i);

                DateAvMinMax.Average = 54.0f;
                DateAvMinMax.Max = 54.0f;
                DateAvMinMax.Min = 54.0f;
                LastMinutes.Enqueue(DateAvMinMax);
            }
            for (int i = 0; i < _sizeLastSeconds; i++)
            {
                LastSeconds.Enqueue(54.0f);
            }
        }

        // checking of emulated queue size....
        public void CheckEmulatedQueueSize()
        {
            // Does what CheckQueueSizes does, written out per queue. It is needed after the
            // emulation methods, which enqueue without trimming: 50 queued hours plus 48 emulated
            // ones make 98, and dequeuing from the head leaves the 48 emulated ones.
            while (LastSeconds.Count > _sizeLastSeconds)
            {
                LastSeconds.Dequeue();
            }
            while (LastMinutes.Count > _sizeLastMinutes)
            {
                LastMinutes.Dequeue();
            }
            while (LastHours.Count > _sizeLastHours)
            {
                LastHours.Dequeue();
            }
            while (LastDays.Count > _sizeLastDays)
            {
                LastDays.Dequeue();
            }
        }

        // emulate values for the past days,hours, min, sec....
        public void EmulateRandom()
        {
            // Only the LastMinutes lock is held while all four queues are filled. The base is the
            // current value of RelatedData, which must be set and hold a boxed float, or the cast
            // throws out of this method.
            lock (LastMinutes)
            {
                float fvalue = (float)RelatedData.GetObject();
                for (int i = 0; i < _sizeLastSeconds; i++)
                {
                    // Each second is the base times a factor from 0.5 up to 1.5.
                    float fs = fvalue * (0.5f + (float)Arand.NextDouble());
                    LastSeconds.Enqueue(fs);
                }
                DateTime dt = DateTime.Now;
                for (int i = 0; i < _sizeLastMinutes; i++)
                {
                    // Each minute, hour and day slot has an average from 0 up to the base, with
                    // the minimum below it and the maximum above it by 0.5 to 1.5 times the base.
                    // Example with base 10 and draws 0.3, 0.2 and 0.4: average 3, minimum 3 - 7 =
                    // -4, maximum 3 + 9 = 12.
                    float fm = fvalue * (float)Arand.NextDouble();
                    DateAvMinMax DateAvMinMax;
                    DateAvMinMax.Average = fm;
                    DateAvMinMax.Min = fm - fvalue * (0.5f + (float)Arand.NextDouble());
                    DateAvMinMax.Max = fm + fvalue * (0.5f + (float)Arand.NextDouble());
                    DateAvMinMax.Time = dt.AddMinutes(-_sizeLastMinutes + i);

                    LastMinutes.Enqueue(DateAvMinMax);
                }
                for (int i = 0; i < _sizeLastHours; i++)
                {
                    float fm = fvalue * (float)Arand.NextDouble();
                    DateAvMinMax DateAvMinMax;
                    DateAvMinMax.Average = fm;
                    DateAvMinMax.Max = fm + fvalue * (0.5f + (float)Arand.NextDouble());
                    DateAvMinMax.Min = fm - fvalue * (0.5f + (float)Arand.NextDouble());
                    DateAvMinMax.Time = dt.AddHours(-_sizeLastHours + i);

                    LastHours.Enqueue(DateAvMinMax);
                }
                for (int i = 0; i < _sizeLastDays; i++)
                {
                    float fm = fvalue * (float)Arand.NextDouble();
                    DateAvMinMax DateAvMinMax;
                    DateAvMinMax.Average = fm;
                    DateAvMinMax.Min = fm - fvalue * (0.5f + (float)Arand.NextDouble());
                    DateAvMinMax.Max = fm + fvalue * (0.5f + (float)Arand.NextDouble());
                    DateAvMinMax.Time = dt.AddDays(-_sizeLastDays + i);

                    LastDays.Enqueue(DateAvMinMax);
                }
            }
        }


        // gets sinus array
        public float[] GetSinusArray(int size)
        {
            // Sample i is the sine of i times coeff, where coeff is the constant divided by size,
            // so the phase rises in equal steps from 0 and stops one step short of the constant. A
            // size of 0 returns an empty array; a negative size throws when the array is created.
            float[] sinusArray = new float[size];

            float coeff = (float)(12.566370614359172 / size);

            for (int i = 0; i < size; i++)
            {
                sinusArray[i] = (float)Math.Sin(i * coeff);
            }
            return sinusArray;
        }

        // generates sin array of 2 sinus with different frequency
        public float[] GetSinusArray(int size, int size2)
        {
            float[] sinusArray = new float[size];

            // Each sample adds two sines built the same way, the second stepping by the constant
            // divided by size2. With size2 = size / 3 it turns three times as fast, and the sum
            // lies between -2 and 2.
            float coeff = (float)(12.566370614359172 / size);
            float coeff2 = (float)(12.566370614359172 / size2);

            for (int i = 0; i < size; i++)
            {
                sinusArray[i] = (float)(Math.Sin(i * coeff) + Math.Sin(i * coeff2));
            }
            return sinusArray;
        }

        // emulation of a value which is a sinus divided to a number of periods defined by _sizeLastDays
        // this results the array to seem continous
        public void EmulateSinus()
        {
            // Each queue gets an array as long as its own size, with the second sine three times
            // as fast. Every value is f times (1 + sample / 2), so between 0 and twice the current
            // value, and minute, hour and day slots take a minimum of 0.8 and a maximum of 1.2
            // times their average. Example with f = 100 and a sample of 0.5: average 125, minimum
            // 100, maximum 150.
            float[] DaySinusArray = GetSinusArray(_sizeLastDays, _sizeLastDays / 3);
            float[] HourSinusArray = GetSinusArray(_sizeLastHours, _sizeLastHours / 3);
            float[] MinuteSinusArray = GetSinusArray(SizeLastMinutes, SizeLastMinutes / 3);
            float[] SecoundSinusArray = GetSinusArray(SizeLastSeconds, SizeLastSeconds / 3);



            // RelatedData must be set and hold a boxed float; otherwise the cast throws out of
            // this method before any queue changes.
            float f = (float)RelatedData.GetObject();

            // Each queue is locked only while it is filled; the samples are appended and not
            // trimmed, so CheckEmulatedQueueSize is needed afterwards.
            lock (LastSeconds)
            {
                for (int i = 0; i < _sizeLastSeconds; i++)
                {
                    float fs = f * (1 + (SecoundSinusArray[i] / 2));
                    LastSeconds.Enqueue(fs);
                }
            }
            lock (LastMinutes)
            {
                DateTime dt = DateTime.Now;
                for (int i = 0; i < _sizeLastMinutes; i++)
                {
                    float fm = f * (1 + (MinuteSinusArray[i] / 2));
                    DateAvMinMax DateAvMinMax;
                    DateAvMinMax.Average = fm;
                    DateAvMinMax.Max = fm * 1.2f;
                    DateAvMinMax.Min = fm * 0.8f;
                    DateAvMinMax.Time = dt.AddMinutes(-_sizeLastMinutes + i);

                    LastMinutes.Enqueue(DateAvMinMax);
                }
            }
            lock (LastHours)
            {
                DateTime dt = DateTime.Now;
                for (int i = 0; i < _sizeLastHours; i++)
                {
                    float fm = f * (1 + (HourSinusArray[i] / 2));
                    DateAvMinMax DateAvMinMax;
                    DateAvMinMax.Time = dt.AddHours(-_sizeLastHours + i);
                    DateAvMinMax.Min = fm * 0.8f;
                    DateAvMinMax.Max = fm * 1.2f;
                    DateAvMinMax.Average = fm;
                    LastHours.Enqueue(DateAvMinMax);
                }
            }
            lock (LastDays)
            {
                DateTime dt = DateTime.Now;
                for (int i = 0; i < _sizeLastDays; i++)
                {
                    float fm = f * (1 + (DaySinusArray[i] / 2));
                    DateAvMinMax DateAvMinMax;
                    DateAvMinMax.Time = dt.AddDays(-_sizeLastDays + i);
                    DateAvMinMax.Min = fm * 0.8f;
                    DateAvMinMax.Max = fm * 1.2f;
                    DateAvMinMax.Average = fm;
                    LastDays.Enqueue(DateAvMinMax);
                }
            }

        }

        // Shift Hours 
        public void ShiftHours(DateTime lastHourDateTime)
        {
            if (RelatedData == null)
            { return; }
            if (RelatedData.Disabled)
            { return; }

            // Needs 60 minute slots, so the first hour appears only after sixty successful minute
            // shifts. The new hour is built by LastMinutes from the given time and the count 60,
            // and LastHours is trimmed to its size as it is added.
            if (LastMinutes.Count < 60)
            { return; } // not enouth value
            DateAvMinMax theDateAvMinMax = LastMinutes.GetDateAvMinMaxForLast(lastHourDateTime, 60);
            LastHours.EnqueueAndReduceTo(theDateAvMinMax, _sizeLastHours);
        }

        // shiftday 
        public void ShiftDays(DateTime lastDayDateTime)
        {
            if (RelatedData == null)
            { return; }
            if (RelatedData.Disabled)
            { return; }

            // Needs 24 hour slots, then builds one day from the given time and the count 24. Both
            // ShiftHours and this method return silently when too few slots exist, so a day
            // appears only once a full day of hours has built up.
            if (LastHours.Count < 24)
            { return; } // not enouth value
            DateAvMinMax theDateAvMinMax = LastHours.GetDateAvMinMaxForLast(lastDayDateTime, 24);
            LastDays.EnqueueAndReduceTo(theDateAvMinMax, _sizeLastDays);
        }


        // get a copy of the historised record
        public float[] GetArrayLastSeconds() { return LastSeconds.ToArray(); }

        // get a copy of DateTime of minutes historised record
        public DateTime[] GetArrayDateTimeMinutes() { return LastMinutes.ArrayDateTime; }
        /// <summary>
        /// Count is read apart from the arrays, so it matches GetArrayDateTimeMinutes only while no
        /// shift or emulation changes the queue between the two calls; the same holds for the hour
        /// and day lengths.
        /// </summary>
        public int GetArrayDateTimeMinutesLength() { return LastMinutes.Count; }

        // get a copy of the historised minutes record
        public float[] GetArrayLastMinutes() { return LastMinutes.AverageArray; }
        /// <summary>
        /// The minimum and maximum arrays line up by index with the average and time arrays only
        /// when all are read from the same queue state.
        /// </summary>
        public float[] GetArrayLastMinutesMax() { return LastMinutes.MaxArray; }
        public float[] GetArrayLastMinutesMin() { return LastMinutes.MinArray; }

        // get a copy of DateTime of the historised record
        public DateTime[] GetArrayDateTimeHours() { return LastHours.ArrayDateTime; }
        public int GetArrayDateTimeHoursLength() { return LastHours.Count; }

        // get a copy of the historised hours record
        public float[] GetArrayLastHoursMax() { return LastHours.MaxArray; }
        public float[] GetArrayLastHours() { return LastHours.AverageArray; }
        public float[] GetArrayLastHoursMin() { return LastHours.MinArray; }

        // get a copy of DateTime of the historised record
        public DateTime[] GetArrayDateTimeDays() { return LastDays.ArrayDateTime; }
        public int GetArrayDateTimeDaysLength() { return LastDays.Count; }

        // get a copy of the historised Days record
        public float[] GetArrayLastDays() { return LastDays.AverageArray; }
        public float[] GetArrayLastDaysMax() { return LastDays.MaxArray; }
        public float[] GetArrayLastDaysMin() { return LastDays.MinArray; }

        // get the sum of all minutes avaiable 
        // can be used by energyMeter
        public float GetSumLastMinutes()
        {
            // Adds the averages of every minute slot held, so 120 slots averaging 2.5 give 300; an
            // empty queue gives 0.
            float result = 0.0f;
            float[] floatArray = LastMinutes.AverageArray;
            for (int i = 0; i < floatArray.Length; i++)
            {
                result += floatArray[i];
            }
            return result;
        }

        // internal use, that function are faster than that of the library
        // no test 
        private string FastDateTimeToStringYYYYMMddTHHmm(DateTime adatetime)
        {
            // The year is written without padding, while month, day, hour and minute always get
            // two digits. For four-digit years this gives yyyy-MM-ddTHH:mm, the fixed positions
            // ParseDateTimeOptimized reads.
            string result = adatetime.Year + "-" + adatetime.Month.ToString("00") + "-" + adatetime.Day.ToString("00") + "T" +
                    adatetime.Hour.ToString("00") + ":" + adatetime.Minute.ToString("00");
            return result;
        }

        // internal use, that function are faster than that of the library
        // no test 
        private string FastDateTimeToStringYYYYMMddTHH00(DateTime adatetime)
        {
            // Minutes are always written as 00, so an hour slot stamped at some minute past the
            // hour is reloaded at the full hour.
            string result = adatetime.Year + "-" + adatetime.Month.ToString("00") + "-" + adatetime.Day.ToString("00") + "T" +
                    adatetime.Hour.ToString("00") + ":00";
            return result;
        }

        // internal use, that function are faster than that of the library
        // no test 
        private string FastDateTimeToStringYYYYMMdd(DateTime adatetime)
        {
            // Only the date is written; ParseDateTimeOptimized reads it back at midnight.
            return adatetime.Year + "-" + adatetime.Month.ToString("00") + "-" + adatetime.Day.ToString("00");
        }

        // internal use, that function are faster than that of the library
        // no test     
        private string FastFloatToString(float afloat)
        {
            // Writes two decimals in the shared number format, the one LoadFromXml parses with, so
            // the decimal separator matches on reload; the ';' separator is appended here, so
            // 3.14159 becomes "3.14;".
            return afloat.ToString("F2", CompasStaticVars.TheNumberFormat) + ";";
        }


        // transforms a float array in a byte array
        public byte [] GetBytesOfFloatArray(float [] floatarray)
        {
            // Copies each float's four bytes in BitConverter's order, which is the platform's own
            // byte order, so three floats give twelve bytes; the reader must use the same order.
            int length = floatarray.Length;
            byte [] resultbyte = new byte[length*4];

            int i = 0;
            foreach (var afloat in floatarray)
            {
                byte[] bytes = BitConverter.GetBytes(afloat);
                for (int offset = 0; offset < 4; offset++)
                {
                    resultbyte[offset+i] = bytes[offset];
                }
                i += 4;
            }
            return resultbyte;
        }

        // Xml export of all the records of the history
        public void AddXmlText(XmlWriter xmlwriter, RecordResolutionsToGet resolutions)
        {
            // Writes one data_record element: id, name, the non-empty group and subgroup, the unit
            // when RelatedData is set and has one, and the local export time, then child elements
            // for each requested resolution whose text is the ';'-joined values. Only the Day,
            // Hour, Minute and Second flags of resolutions are read here. The last_seconds element
            // has no counterpart in LoadFromXml, so seconds are not restored from this export.
            StringBuilder sb = new StringBuilder(2000) ;          
            xmlwriter.WriteStartElement("data_record");

            xmlwriter.WriteStartAttribute("id"); xmlwriter.WriteString(this.RelatedDataBase.Id.ToString(CompasStaticVars.TheCultureInfo)); xmlwriter.WriteEndAttribute();
            xmlwriter.WriteStartAttribute("name"); xmlwriter.WriteString(this.RelatedDataBase.Name); xmlwriter.WriteEndAttribute();

            // An empty group or subgroup omits the attribute; LoadFromXml reads none of these
            // attributes, only the child elements.
            if (RelatedDataBase.Group != "")
            { xmlwriter.WriteStartAttribute("group"); xmlwriter.WriteString(this.RelatedDataBase.Group); xmlwriter.WriteEndAttribute(); }
            if (RelatedDataBase.Subgroup != "")
            { xmlwriter.WriteStartAttribute("subgroup"); xmlwriter.WriteString(this.RelatedDataBase.Subgroup); xmlwriter.WriteEndAttribute(); }
            if ((RelatedData != null) && (RelatedData.Unit != SomeEnum.Unit.None))
            { xmlwriter.WriteStartAttribute("unit"); xmlwriter.WriteString(SomeEnum.UnitToString(RelatedData.Unit)); xmlwriter.WriteEndAttribute(); }

             // The "s" format gives the local time without any offset.
             xmlwriter.WriteStartAttribute("datetime"); xmlwriter.WriteString(DateTime.Now.ToString("s")); xmlwriter.WriteEndAttribute();

            if (resolutions.Second)
            {
                float[] AFloatArray = LastSeconds.ToArray();
                xmlwriter.WriteStartElement("last_seconds");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AFloatArray[i]));
                }
                // The trailing ';' is dropped only when more than one value was written. A single
                // value keeps it, as in "3.14;", which LoadFromXml accepts because it skips empty
                // tokens; an empty queue gives an empty element.
                if (AFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();

            }

            if (resolutions.Minute)
            {
                // The time, average, maximum and minimum arrays are read one after another;
                // LoadFromXml hands them back to TryLoad as four lists.
                DateTime[] ADateTimeArray = LastMinutes.ArrayDateTime;
                float[] AFloatArray = LastMinutes.AverageArray;
                float[] AMaxFloatArray = LastMinutes.MaxArray;
                float[] AMinFloatArray = LastMinutes.MinArray;

                xmlwriter.WriteStartElement("last_minutes_datetime");
                sb = new StringBuilder(2000) ;
                // new line
                for (int i = 0; i < ADateTimeArray.Length; i++)
                {
                    sb.Append(FastDateTimeToStringYYYYMMddTHHmm(ADateTimeArray[i]) + ";");
                }
                // The trailing ';' goes even after a single date: the loader reads every date
                // token, and an empty one would come back as 1900-01-01 00:00.
                if (ADateTimeArray.Length > 0) { sb.Remove(sb.Length - 1, 1); }

                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();

                // new node
                xmlwriter.WriteStartElement("last_minutes");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AFloatArray[i]));
                }
                if (AFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("last_minutes_min");               
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AMinFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AMinFloatArray[i]));
                }
                if (AMinFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("last_minutes_max");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AMaxFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AMaxFloatArray[i]));
                }
                if (AMaxFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();
            }

            if (resolutions.Hour)
            {
                DateTime[] ADateTimeArray = LastHours.ArrayDateTime;
                float[] AFloatArray = LastHours.AverageArray;
                float[] AMaxFloatArray = LastHours.MaxArray;
                float[] AMinFloatArray = LastHours.MinArray;

                xmlwriter.WriteStartElement("last_hours_datetime");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < ADateTimeArray.Length; i++)
                {
                    
                    sb.Append(FastDateTimeToStringYYYYMMddTHH00(ADateTimeArray[i]) + ";");
                }
                // Dates drop the final ';' from one item on, not from two as the values do,
                // because the loader turns even an empty date token into a date.
                if (ADateTimeArray.Length > 0) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();
                
                // new node
                xmlwriter.WriteStartElement("last_hours");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AFloatArray[i]));
                }
                if (AFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("last_hours_min");
                sb = new StringBuilder(2000) ;

                for (int i = 0; i < AMinFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AMinFloatArray[i]));
                }
                if (AMinFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("last_hours_max");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AMaxFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AMaxFloatArray[i]));
                }
                if (AMaxFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();
            }


            if (resolutions.Day)
            {
                DateTime[] ADateTimeArray = LastDays.ArrayDateTime;
                float[] AFloatArray = LastDays.AverageArray;
                float[] AMaxFloatArray = LastDays.MaxArray;
                float[] AMinFloatArray = LastDays.MinArray;

                xmlwriter.WriteStartElement("last_days_datetime");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < ADateTimeArray.Length; i++)
                {
                    sb.Append(FastDateTimeToStringYYYYMMdd(ADateTimeArray[i]) + ";");
                }
                if (ADateTimeArray.Length > 0) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                // Flush only pushes the buffered output to the underlying writer; the element text
                // is unchanged.
                xmlwriter.Flush();            

                xmlwriter.WriteEndElement();

                // new node
                xmlwriter.WriteStartElement("last_days");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AFloatArray[i]));
                }
                if (AFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("last_days_min");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AMinFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AMinFloatArray[i]));
                }
                if (AMinFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("last_days_max");
                sb = new StringBuilder(2000) ;
                for (int i = 0; i < AMaxFloatArray.Length; i++)
                {
                    sb.Append(FastFloatToString(AMaxFloatArray[i]));
                }
                if (AMaxFloatArray.Length > 1) { sb.Remove(sb.Length - 1, 1); }
                xmlwriter.WriteString(sb.ToString());
                xmlwriter.WriteEndElement();
            }

            // Closes data_record; the resolution elements opened above are each closed in their
            // own section.
            xmlwriter.WriteEndElement();
        }

        // Encodes array of floats to a string with base 64 encoding
        public string GetStringByteArrayFromFloat(float[] array)
        {
            // Uses the same byte layout as GetBytesOfFloatArray, then base 64: one float gives
            // four bytes and eight characters ending in "==", and an empty array gives an empty
            // string.
            byte[] resultbyte = new byte[array.Length * 4];
            for (int i = 0; i < array.Length; i++)
            {
                byte[] bytes = BitConverter.GetBytes(array[i]);
                int index = i * 4;
                for (int j = 0; j < 4; j++)
                {
                    resultbyte[index + j] = bytes[j];
                }
            }
            return Convert.ToBase64String(resultbyte);
        }
       
        // string to float optimized
        public float FastParseFloat(string text)
        {
            // Parses the parts before and after the dot with int.Parse and scales the fraction by
            // its digit count: "12.5" gives 12 + 5/10 = 12.5 and "12.05" gives 12 + 5/100 = 12.05.
            // Text without a dot is parsed as a whole number, and text int.Parse rejects throws
            // FormatException.
            int dotPos = text.IndexOf('.');
            if (dotPos == -1)
            {
                return int.Parse(text);
            }
            else
            {
                float f1 = int.Parse(text.Substring(0, dotPos));
                string partd = text.Substring(dotPos + 1);
                float f2 = int.Parse(partd);
                if (partd.Length == 1) { f2 /= 10; }
                else if (partd.Length == 2) { f2 /= 100; }
                else if (partd.Length == 3) { f2 /= 1000; }
                return f1 + f2;
            }
        }

        // string to datetime, format yyyy-MM-ddTHH:mm
        public DateTime ParseDateTimeOptimized(string astring)
        {
            // Reads digits at fixed positions (year 0-3, month 5-6, day 8-9, hour 11-12, minute
            // 14-15) without checking the separators between them. A shorter string keeps the
            // defaults for the missing parts, so a 10-character day stamp gives midnight and an
            // empty string gives year 1900, month 1, day 1 at 00:00. Seconds are always 0, and
            // non-digits or an impossible date throw.
            int year = 1900;
            int month = 1;
            int day = 1;
            int hour = 0;
            int min = 0;
            if (astring.Length >= 4)
            {
                year = int.Parse(astring.Substring(0, 4));
            }
            if (astring.Length >= 7)
            {
                month = int.Parse(astring.Substring(5, 2));
            }
            if (astring.Length >= 10)
            {
                day = int.Parse(astring.Substring(8, 2));
            }
            if (astring.Length >= 13)
            {
                hour = int.Parse(astring.Substring(11, 2));
            }
            if (astring.Length >= 16)
            {
                min = int.Parse(astring.Substring(14, 2));
            }

            return new DateTime(year, month, day, hour, min, 0);
        }


        // load from an Xml
        // Xml export of all the records of the history
        public void LoadFromXml(XmlReader xmlReader)
        {
            // Collects every token of each known element into lists while reading to the end of
            // the reader, then hands each resolution's four lists to TryLoad. Elements may come in
            // any order, and repeated elements add to the same lists. Empty value tokens are
            // skipped but date tokens are not; a value float.Parse rejects throws FormatException,
            // and then none of the lists are loaded.
            List <DateTime> DateTimeMinutesList = new List<DateTime>();           
            List<float> AverageMinutesList = new List<float>();
            List<float> MaxMinutesList = new List<float>();
            List<float> MinMinutesList = new List<float>();

            List<DateTime> DateTimeHoursList = new List<DateTime>();           
            List<float> AverageHoursList = new List<float>();
            List<float> MaxHoursList = new List<float>();
            List<float> MinHoursList = new List<float>();

            List<DateTime> DateTimeDaysList = new List<DateTime>();
            List<float> AverageDaysList = new List<float>();
            List<float> MaxDaysList = new List<float>();
            List<float> MinDaysList = new List<float>();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == "last_minutes_datetime")
                    {
                        // Only the minute queue is emptied here, and only when the input has a
                        // last_minutes_datetime element; the hour and day queues are left to
                        // TryLoad.
                        LastMinutes.Clear();
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                 // Every token is parsed, so an empty one gives the default date
                                 // instead of being skipped.
                                 DateTime localDateTime = ParseDateTimeOptimized(result2[i]);
                                 DateTimeMinutesList.Add(localDateTime);
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_minutes")
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    AverageMinutesList.Add(result3);
                                }
                            }
                        }
                    } 
                    else if (xmlReader.Name == "last_minutes_min")
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    MinMinutesList.Add(result3);
                                }
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_minutes_max")
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    MaxMinutesList.Add(result3);
                                }
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_hours_datetime") 
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                DateTime localDateTime = ParseDateTimeOptimized(result2[i]);
                                DateTimeHoursList.Add(localDateTime);
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_hours") 
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    AverageHoursList.Add(result3);
                                }
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_hours_min")
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    MinHoursList.Add(result3);
                                }
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_hours_max")
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    MaxHoursList.Add(result3);
                                }
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_days_datetime") 
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                DateTime localDateTime = ParseDateTimeOptimized(result2[i]);                           
                                DateTimeDaysList.Add(localDateTime);
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_days") 
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    AverageDaysList.Add(result3);
                                }
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_days_min")
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    MinDaysList.Add(result3);
                                }
                            }
                        }
                    }
                    else if (xmlReader.Name == "last_days_max")
                    {
                        string thetext = xmlReader.ReadString();
                        if (thetext != "")
                        {
                            string[] result2 = thetext.Split(";".ToCharArray());
                            for (int i = 0; i < result2.Length; i++)
                            {
                                if (result2[i] != "")
                                {
                                    float result3 = float.Parse(result2[i], CompasStaticVars.TheNumberFormat);
                                    MaxDaysList.Add(result3);
                                }
                            }
                        }
                    }
                }
            }
            // load records from lists
            LastMinutes.TryLoad(DateTimeMinutesList, AverageMinutesList, MinMinutesList, MaxMinutesList);

            // Each queue is handed its lists even when the input lacked those elements, in which
            // case they are empty.
            LastHours.TryLoad(DateTimeHoursList, AverageHoursList, MinHoursList, MaxHoursList);

            LastDays.TryLoad(DateTimeDaysList, AverageDaysList, MinDaysList, MaxDaysList);
        }

        // used for export xml resolutions choice
        /// <summary>
        /// The delta record kept beside this data record (the changes only, on flash), or null.
        /// </summary>
        public DeltaDataRecord DeltaDataRecord;

        /// <summary>
        /// The distribution record kept beside this data record (how often the values fell in each band), or
        /// null: no element of this version keeps one.
        /// </summary>
        public DistributionDataRecord DistributionDataRecord;

        /// <summary>
        /// Keeps a delta record beside this data record (the values that moved by at least delta, up to flashSize
        /// of them on flash), or sets the new parameters of the one it keeps.
        /// </summary>
        public void EnableDeltaRecord(float delta, int flashSize)
        {
            // The delta record is created once, with RelatedData as it stands at the first call;
            // later calls only pass new parameters to it, so changing RelatedData afterwards does
            // not reach it.
            if (DeltaDataRecord == null)
            {
                DeltaDataRecord = new DeltaDataRecord(RelatedData, delta, flashSize);
            }
            else
            {
                DeltaDataRecord.ReInitParams(delta, flashSize);
            }
        }

        public class RecordResolutionsToGet
        {
            /// <summary>
            /// A new instance asks for all four resolutions; the other choices keep their defaults
            /// of false, null, the minimum date and 0.
            /// </summary>
            public RecordResolutionsToGet()
            {
                Day = true;
                Hour = true;
                Minute = true;
                Second = true;
            }
            public bool Day;
            public bool Hour;
            public bool Minute;
            public bool Second;

            /// <summary>
            /// The newer exports' choices (EtsiXmlInfo reads them from the request): the delta and
            /// distribution records, the writer of the values, only the records after a date, only
            /// some records by id, and the record to continue from.
            /// </summary>
            public bool Delta;
            public bool Distribution;
            public FastWriterForDateAvMinMax.AlgoToString WriterAlgo;
            public DateTime AllRecordsAfterThisDateUtc;
            public List<uint> DataRecordIds;
            public uint Next;

            /// <summary>
            /// Only the second and minute samples before these dates (UTC): the last shifts the records manager
            /// finished (DataRecorder.SnapshotLastProcessedDateTime sets them; no reader of this version reads them).
            /// </summary>
            public DateTime OnlySecondRecordsBeforeThisDateUtc;
            public DateTime OnlyMinuteRecordsBeforeThisDateUtc;
        }
    }
}
