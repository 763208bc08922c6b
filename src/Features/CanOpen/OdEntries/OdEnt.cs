/*
 * Abstract object dictionary entry that holds one 32-bit raw value and moves it over expedited SDO
 * transfers through its CanOpenNode. For a read, StartRefresh sends a request and the upload
 * response arrives in NewRefresh, which stores the value and fires OnReadFinished. For a write,
 * Write keeps the value aside and queues the entry on the node's EntriesToWrite under
 * EntriesListLock. WriteStart then sends it, and ProcessServerInitiateDownloadResponse commits it
 * to CoEntValue. The Answer methods serve the other direction, when a remote client reads or
 * writes this entry.
 */
using ZalmeMex.Entry;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Time;
using System;
using System.Threading;
namespace ZalmeMex.Features.CanOpen.OdEntries
{
	public abstract class OdEnt : OdEntBase
	{
		private uint _coEntValue;

		private uint _length;

		/// <summary>
		/// Holds the value from Write until the server confirms it. Until then CoEntValue keeps the
		/// old value and Valid is false.
		/// </summary>
		private uint valueToWrite;

		public override uint CoEntValue
		{
			get
			{
				return this._coEntValue;
			}
			set
			{
				this._coEntValue = value;
			}
		}

		/// <summary>
		/// Sealed here, so every subclass uses this byte count for both the outgoing write and the
		/// read response.
		/// </summary>
		public sealed override uint Length
		{
			get
			{
				return this._length;
			}
			set
			{
				this._length = value;
			}
		}

		/// <summary>
		/// OdEntBase takes no length, so it is stored here.
		/// </summary>
		protected OdEnt(CanOpenNode canOpenNode, string key, ushort anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds) : base(canOpenNode, key, anIndex, aSubIndex, aRefreshTimeMilliseconds)
		{
			this.Length = (uint)alength;
		}

		/// <summary>
		/// Only place where valueToWrite becomes CoEntValue. It does not stamp LastUpdateTime,
		/// unlike NewRefresh.
		/// </summary>
		public override void ProcessServerInitiateDownloadResponse()
		{
			this.WriteSuccess = true;
			this.CoEntValue = this.valueToWrite;
			this.Valid = true;
			this.SdoAbortErrorCode = 0u;
			this.CounterResponse += 1u;
		}

		public override void ProcessServerInitiateUploadResponse(uint val)
		{
			this.NewRefresh(val);
		}

		/// <summary>
		/// WriteError is set only for one code and is never cleared here, so once set it stays set
		/// across later aborts. For every abort the value is zeroed, marked invalid and
		/// timestamped, then OnSdoAbort runs on that state.
		/// </summary>
		public override void ProcessServerInitiateUploadResponseAbort(uint errorCode)
		{
			// The code that AbortCodeAsString names "Data type or parameter length do not agree or
			// are unknown".
			if (errorCode == 101122064u)
			{
				this.WriteError = true;
			}
			this.CounterResponse += 1u;
			this.SdoAbortErrorCode = errorCode;
			this.CoEntValue = 0u;
			this.Valid = false;
			this.LastUpdateTime = TimeMgr.CachedTickCount;
			if (this.OnSdoAbort != null)
			{
				this.OnSdoAbort();
			}
		}

		public void AskRefreshSoonerAndInvalidate()
		{
			this.Valid = false;
			// Sets NextTick to the current tick, where ResetWaitTick would set now plus
			// RefreshTimeMs, so the next refresh time is already reached.
			this.NextTick = TimeMgr.CachedTickCount;
		}

		/// <summary>
		/// All state is updated before OnReadFinished runs, so the handler sees the new value with
		/// Valid true.
		/// </summary>
		public void NewRefresh(uint value)
		{
			this.CoEntValue = value;
			this.UpdateReceived = true;
			this.Valid = true;
			this.CounterResponse += 1u;
			this.SdoAbortErrorCode = 0u;
			this.LastUpdateTime = TimeMgr.CachedTickCount;
			if (this.OnReadFinished != null)
			{
				this.OnReadFinished();
			}
		}

		/// <summary>
		/// Copies only value, status and timestamps; counters, NextTick, WriteSuccess, WriteError
		/// and callbacks stay this entry's own.
		/// </summary>
		public override void CopyLiveDataFrom(OdEntBase od)
		{
			this.CoEntValue = od.CoEntValue;
			this.UpdateReceived = od.UpdateReceived;
			this.Valid = od.Valid;
			this.SdoAbortErrorCode = od.SdoAbortErrorCode;
			this.LastUpdateTime = od.LastUpdateTime;
			this.LastRequestTime = od.LastRequestTime;
		}

		/// <summary>
		/// Returns false when unlinked, when there is no manager, or when the node's queue already
		/// holds 100 entries. Two calls before the send enqueue the entry twice, and both sends
		/// carry the later value, since valueToWrite is one field.
		/// </summary>
		public bool Write(uint value)
		{
			if (this.TheCanOpenNode == null)
			{
				return false;
			}
			if (this.TheCanOpenNode.CanOpenMgr == null)
			{
				return false;
			}
			if (this.TheCanOpenNode.EntriesToWrite.Count < 100)
			{
				this.valueToWrite = value;
				this.WriteSuccess = false;
				this.Valid = false;
				object entriesListLock;
				Monitor.Enter(entriesListLock = this.TheCanOpenNode.EntriesListLock);
				try
				{
					this.TheCanOpenNode.EntriesToWrite.Enqueue(this);
				}
				finally
				{
					Monitor.Exit(entriesListLock);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// CounterRequest grows before the send, so a failed send still counts as a request. The
		/// return value is SendCanMsg's result.
		/// </summary>
		public override bool WriteStart()
		{
			if (this.TheCanOpenNode == null)
			{
				return false;
			}
			if (this.TheCanOpenNode.CanOpenMgr == null)
			{
				return false;
			}
			this.CounterRequest += 1u;
			if (this.TheCanOpenNode.CanOpenMgr.Logger.IsFullDebug)
			{
				this.TheCanOpenNode.CanOpenMgr.Logger.Debug(CanOpenNode.LogString("TX SDO WriteExp", (uint)this.TheCanOpenNode.MyNodeId, this.IndexSubIndex, this.valueToWrite));
			}
			if (this.TheCanOpenNode.SendCanMsg(CanOpenMsg.SdoRequestWriteExpedited(this.TheCanOpenNode.MyNodeId, this.Index, this.SubIndex, this.valueToWrite, this.Length), false))
			{
				this.WriteSuccess = false;
				this.Valid = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clearing ManualReadRequired consumes a pending AskRefresh, and ResetWaitTick schedules
		/// the next periodic read. The send result is ignored, and LastRequestTime is stamped
		/// anyway.
		/// </summary>
		public override void StartRefresh()
		{
			if (this.TheCanOpenNode == null)
			{
				return;
			}
			if (this.TheCanOpenNode.CanOpenMgr == null)
			{
				return;
			}
			this.UpdateReceived = false;
			this.ManualReadRequired = false;
			this.ResetWaitTick();
			CanMsg msg = CanOpenMsg.SdoRequestRead(this.TheCanOpenNode.MyNodeId, this.Index, this.SubIndex);
			if (this.TheCanOpenNode.CanOpenMgr.Logger.IsFullDebug)
			{
				this.TheCanOpenNode.CanOpenMgr.Logger.Debug(CanOpenNode.LogString("TX SDO Request", (uint)this.TheCanOpenNode.MyNodeId, this.IndexSubIndex));
			}
			this.TheCanOpenNode.SendCanMsg(msg, false);
			this.CounterRequest += 1u;
			this.LastRequestTime = TimeMgr.CachedTickCount;
		}

		/// <summary>
		/// No null check, so the entry must be linked. It replies with the current CoEntValue and
		/// Length.
		/// </summary>
		public override void AnswerClientInitiateUploadRequest()
		{
			CanMsg msg = CanOpenMsg.SdoResponseReadExpedited(this.TheCanOpenNode.MyNodeId, this.IndexSubIndex, this.Length, this.CoEntValue);
			this.TheCanOpenNode.SendCanMsg(msg, false);
		}

		/// <summary>
		/// A remote write replaces the value directly; Valid, counters and timestamps stay as they
		/// are.
		/// </summary>
		public override void AnswerClientInitiateDownloadRequest(uint coMsgSdoValue)
		{
			this.CoEntValue = coMsgSdoValue;
			CanMsg msg = CanOpenMsg.SdoResponseWriteExpeditedResponse(this.TheCanOpenNode.MyNodeId, this.IndexSubIndex);
			this.TheCanOpenNode.SendCanMsg(msg, false);
		}
	}
}
