/*
 * Hands each CAN message to the system device decoder first, then to every registered processor.
 * Registration, removal and dispatch all lock the same processor list, so a list change waits
 * until any dispatch running on another thread has finished.
 */
using System.Collections.Generic;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.CanBus
{
	public class CanExtendedMgr
	{
		#region constructor
		public CanExtendedMgr(CompasGlobals compasMonitoringGlobals)
		{
			this._listCanProcessors = new List<IProcessCanMessage>();
			this._compasMonitoringGlobals = compasMonitoringGlobals;
		}
		#endregion constructor

		#region public method
		public void RegisterProcessor(IProcessCanMessage processor)
		{
			lock(this._listCanProcessors)
			{
				this._listCanProcessors.Add(processor);
			}
		}

		/// <summary>
		/// Removing a processor that was never registered does nothing. Only the first matching
		/// entry is removed.
		/// </summary>
		public void UnregisterProcessor(IProcessCanMessage processor)
		{
			lock (this._listCanProcessors)
			{
				if(this._listCanProcessors.Contains(processor))
				{
					this._listCanProcessors.Remove(processor);
				}
			}
		}

		public void DecodeCanExtMsg(CanMsg msg)
		{
			//Log the message in a device if it matches
			_compasMonitoringGlobals.Devices.dpcSystem.DecodeCanOpenMsg(msg);

			lock (this._listCanProcessors)
			{
				// Processors are called in registration order. A processor registered twice is
				// called once per entry.
				foreach (IProcessCanMessage processor in this._listCanProcessors)
				{
					processor.ProcessCanMsg(msg);
				}
			}
		}
		#endregion public method

		#region private attribute
		private readonly CompasGlobals _compasMonitoringGlobals;
		private readonly List<IProcessCanMessage> _listCanProcessors;
		#endregion private attribute
	}
}
