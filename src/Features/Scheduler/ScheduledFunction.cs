/*
 * Wraps a parameterless function so a scheduler loop can run it at a fixed period and report how
 * long it takes. ExecuteIfNecessary decides from cached tick counts whether to run, times the call
 * and keeps the runtime in a list capped at 100 entries. The Statistics property and
 * AppendTextInfo turn that list into a text row whose columns match AppendTextInfoColumns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Helpers;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Threads;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Scheduler
{
	public class ScheduledFunction : CountObject
	{
		private readonly CompasGlobals _compasGlobals;
		private readonly TheFunction _theFunction;
		public int PeriodMs;
		private int _lastTickExecution;

		private uint _lastExecutionTime;

		private int _executionCounter;
		public bool LogExecutionTimeOnScreen;
		private readonly string _name;
		private readonly List<uint> _methodRuntimes;
		public int ExecutionCounter { get { return _executionCounter; } }

		/// <summary>
		/// Set by ForceRunAsap and consumed by the next ExecuteIfNecessary run.
		/// </summary>
		private bool _runAsap = false;
		private uint _globalMax = 0;

		public bool IsRunning { get; private set; }

		public void ForceRunAsap()
		{
			_runAsap = true;
		}

		public ScheduledFunction(string name, TheFunction theFunction, int periodMs, CompasGlobals compasGlobals)
		{
			_methodRuntimes = new List<uint>();

			PeriodMs = periodMs;
			_theFunction = theFunction;
			_compasGlobals = compasGlobals;
			_name = name;


		}

		public void ExecuteIfNecessary()
		{
			// PeriodMs 0 runs on every call; otherwise the period is measured from the start of
			// the previous run, not its end.
			if (PeriodMs == 0 || _runAsap || TimeMgr.CachedTimeIsUp(_lastTickExecution, PeriodMs))
			{
				_runAsap = false;
				IsRunning = true;
				_lastTickExecution = TimeMgr.CachedTickCount;

				_theFunction();

				_executionCounter++;
				// The cached environment is refreshed first, so the measured runtime includes the
				// time spent inside the function.
				TimeMgr.RefreshCachedEnvironment();

				_lastExecutionTime = TimeMgr.TimeMsSinceTick(_lastTickExecution);

				lock (_methodRuntimes)
				{
					if (_lastExecutionTime > _globalMax)
					{
						_globalMax = _lastExecutionTime;
					}

					_methodRuntimes.Add(_lastExecutionTime);
					// Keeps only the latest 100 runtimes for Av, Min and Max100, while _globalMax
					// covers every run since construction.
					if (_methodRuntimes.Count > 100)
					{
						_methodRuntimes.RemoveAt(0);
					}

				}

				IsRunning = false;

			}
		}
		/// <summary>
		/// Runs the function directly, with no timing, counters or period check.
		/// </summary>
		public void Execute()
		{
			_theFunction();
		}



		public static void AppendTextInfoColumns(StringBuilder strB)
		{
			strB.Append(
				"Name".PadRight(35) +
				"PeriodMs".PadRight(10) +
				"ExecutionCounter".PadRight(20) +
				"Runtime".PadRight(8) +
				"Av".PadRight(8) +
				"Min".PadRight(8) +
				"Max100".PadRight(8) +
				"MaxAll".PadRight(8) +
				"LastTickRun".PadRight(15) +
				"IsRunning".PadRight(10) +
				"\r\n"
				);
		}

		public void AppendTextInfo(StringBuilder strB)
		{
			CompasThreadStatistics stats = Statistics;
			strB.Append(
				_name.PadRight(35) +
				PeriodMs.ToString().PadRight(10) +
				_executionCounter.ToString().PadRight(20) +
				_lastExecutionTime.ToString().PadRight(8) +
				stats.Average.ToString().PadRight(8) +
				stats.Min.ToString().PadRight(8) +
				stats.Max.ToString().PadRight(8) +
				_globalMax.ToString().PadRight(8) +
				_lastTickExecution.ToString().PadRight(15) +
				IsRunning.ToString().PadRight(10) +
				"\r\n"
				);
		}


		private CompasThreadStatistics Statistics
		{
			get
			{
				var stats = new CompasThreadStatistics();
				lock (_methodRuntimes)
				{
					// With no runtimes yet, a fresh stats object is returned untouched.
					if (_methodRuntimes.Count == 0)
					{
						return stats;
					}
				}

				stats.Min = int.MaxValue;
				stats.Max = 0;
				stats.Average = 0;

				uint tot = 0;

				lock (_methodRuntimes)
				{
					foreach (var i in _methodRuntimes)
					{
						if (i > stats.Max)
						{
							stats.Max = (int)i;
						}
						if (i < stats.Min)
						{
							stats.Min = (int)i;
						}
						tot += i;
					}

					// Integer division: runtimes of 3, 4 and 6 ms give 13 / 3 = 4.
					stats.Average = (int)(tot / _methodRuntimes.Count);
				}

				return stats;
			}
		}

		public delegate void TheFunction();
	}
}
