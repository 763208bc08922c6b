/*
 * Advances every element data record through its seconds, minutes, hours and days buffers as time
 * passes, and raises flags for saving and archiving. ProcessIfNecessary is called repeatedly with
 * the current UTC time. It shifts seconds once per change of second, minutes once per change of
 * minute, and hours and days at local hour and midnight boundaries. The public Finished properties
 * are updated only after every record has been shifted.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Features.Log;

namespace ZalmeMex.Features.Records
{
	public class DataRecordsShifter
	{
		private float _counterShiftHours;
		private DateTime _recordsLastShiftSecondsUtc;
		public DateTime RecordsLastShiftSecondsUtcFinished { get; private set; }
		private DateTime _recordsLastShiftMinutesUtc;
		public DateTime RecordsLastShiftMinutesUtcFinished { get; private set; }
		public int AutoArchivePeriodInHourCounter = 0;
		private readonly CircularLog Logger;
		public DateTime InitDateTime { get; set; }
		public bool NeedToSaveRecords;

		public DataRecordsShifter(CircularLog logger, DateTime initTimeUtc)
		{
			Logger = logger;
			InitDateTime = initTimeUtc;
			// Starting one second and one minute back makes the first call at the init time count
			// as a new second, while the first minute shift waits for the next change of minute.
			_recordsLastShiftSecondsUtc = initTimeUtc.AddSeconds(-1.0);
			RecordsLastShiftSecondsUtcFinished = _recordsLastShiftSecondsUtc;
			_recordsLastShiftMinutesUtc = initTimeUtc.AddMinutes(-1.0);
			RecordsLastShiftMinutesUtcFinished = _recordsLastShiftMinutesUtc;
		}



		public bool ProcessIfNecessary(DateTime dtUtc, ElementDataRecord[] elementDataRecords, ref bool needToArchive)
		{

			// Used only for the log message: each call shifts the seconds buffers once, however
			// many seconds have passed.
			int nbSecondToShift = (int)((dtUtc - _recordsLastShiftSecondsUtc).TotalSeconds);
			nbSecondToShift = Math.Min(nbSecondToShift, 30); // limit to 30s


			if (dtUtc.Second != _recordsLastShiftSecondsUtc.Second)
			{
				if (nbSecondToShift > 1 && Logger != null)
				{
					Logger.Notice("Shifting " + nbSecondToShift + " seconds");
				}
				DateTime localTime = dtUtc.ToLocalTime();

				_recordsLastShiftSecondsUtc = dtUtc;
				foreach (var x in elementDataRecords)
				{
					x.ShiftSeconds();
				}
				RecordsLastShiftSecondsUtcFinished = _recordsLastShiftSecondsUtc;



				// The stored value is the previous minute, so adding one gives the minute last
				// seen; e.g. stored 10:13 and now 10:15:07 gives 10:14, which differs from 15, so
				// a shift runs and 10:14:00 is passed to ShiftMinutes.
				if (dtUtc.Minute != _recordsLastShiftMinutesUtc.AddMinutes(1.0).Minute)
				{
					var currentMinuteTimestamp = new DateTime(dtUtc.Year, dtUtc.Month, dtUtc.Day, dtUtc.Hour,
						dtUtc.Minute, 0, DateTimeKind.Utc);
					_recordsLastShiftMinutesUtc = currentMinuteTimestamp.AddMinutes(-1.0);

					foreach (var x in elementDataRecords)
					{
						x.ShiftMinutes(_recordsLastShiftMinutesUtc);
					}

					// Hour and day boundaries are judged on local time, while the timestamps
					// passed to the records stay in UTC.
					if (localTime.Minute == 0)
					{
						// add a shift of one hour because records can be automatically saved to history

						_counterShiftHours++;
						var lastHourTimeStamp = currentMinuteTimestamp.AddHours(-1.0);
						foreach (var x in elementDataRecords)
						{
							x.ShiftHours(lastHourTimeStamp);
						}

						AutoArchivePeriodInHourCounter++;
						if (localTime.Hour == 0)
						{
							// add a shift of one day because records can be automatically saved to history
							var lastDayTimestamp = currentMinuteTimestamp.AddDays(-1.0);
							foreach (var x in elementDataRecords)
							{
								x.ShiftDays(lastDayTimestamp);
							}

							// Set at local midnight only after more than one hour shift since
							// construction; it is never cleared here.
							if (_counterShiftHours > 1.0f)
							{
								NeedToSaveRecords = true;
							}
						}
					}
					foreach (var x in elementDataRecords)
					{
						if (x.RelatedData != null)
						{
							foreach (var evt2 in x.RelatedData.Equip.TableEvent)
							{
								// Alarm window example: for SizeLastSeconds 120, an AlarmSet
								// strictly between 90 s and 30 s ago triggers archiving; for 60 or
								// less, the window is the last 60 s.
								int beginDate = x.DataRecordConf.SizeLastSeconds > 60 ? ((x.DataRecordConf.SizeLastSeconds / 2) + 30) : 60;
								int endDate = x.DataRecordConf.SizeLastSeconds > 60 ? ((x.DataRecordConf.SizeLastSeconds / 2) - 30) : 0;
								if (evt2.EventType == SomeEnum.EventType.AlarmSet && evt2.Time > dtUtc.AddSeconds(-beginDate) && evt2.Time < dtUtc.AddSeconds(-endDate))
								{
									needToArchive = true;
									break;
								}
							}
						}
						// needToArchive is only ever set to true, so a caller passing true stops
						// the scan after the first record.
						if (needToArchive)
						{
							break;
						}
					}

				}


				RecordsLastShiftMinutesUtcFinished = _recordsLastShiftMinutesUtc;

				return true; // something has been shifted
			}
			else
			{
				return false;
			}
		}
	}
}
