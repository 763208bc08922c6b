/*
 * Shared base for object dictionary entries: a packed index/subindex, validity, signed tick
 * timestamps, request and response counters, callbacks and text for SDO abort codes. Construction
 * backdates the timestamps and registers the entry on its node: in EntriesGlobalDico by
 * IndexSubIndex and, once the node is fully created, in Entries by Key. UnLinkWithCoNode removes
 * those registrations. Subclasses supply the SDO handling and the value text. EntState joins an
 * optional custom check with Valid, and GetStringOrNotAvailable and ValueString build on it.
 */
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using System;
namespace ZalmeMex.Features.CanOpen.OdEntries
{
	public abstract class OdEntBase : CountObject, IEntryK, IEntry, IKey, IRefresh
	{
		/// <summary>
		/// A non-Valid result overrides everything; a Valid result falls through to the Valid flag,
		/// so this check can only lower the state.
		/// </summary>
		public OdEntBase.ReturnEntState CustomReturnEntState;

		public uint CounterRequest;

		public uint CounterResponse;

		protected CanOpenNode TheCanOpenNode;

		/// <summary>
		/// Index times 256 plus subindex; index 0x6041, subindex 2 gives 0x604102. Index and
		/// SubIndex recover the two parts by shift and mask.
		/// </summary>
		public readonly int IndexSubIndex;

		public uint SdoAbortErrorCode;

		private uint _length;

		public bool WriteError;

		/// <summary>
		/// Tick at which the next periodic refresh is due; ResetWaitTick and
		/// AskRefreshSoonerAndInvalidate set it.
		/// </summary>
		public int NextTick;

		public bool WriteSuccess;

		public bool UpdateReceived;

		public SomeDelegates.OnRefreshedUIntDelegate OnWriteFinished;

		public SomeDelegates.OnRefreshedUIntDelegate OnReadFinished;

		public SomeDelegates.OnRefreshedUIntDelegate OnSdoAbort;

		/// <summary>
		/// Set by AskRefresh and cleared by StartRefresh.
		/// </summary>
		public bool ManualReadRequired;

		private int _lastRequestTime;

		private int _lastUpdateTime;

		private bool _valid;

		private readonly IStrPtr _key;

		public int RefreshTimeMs;

		public abstract void ProcessServerInitiateDownloadResponse();

		public abstract void ProcessServerInitiateUploadResponse(uint val);

		public abstract void ProcessServerInitiateUploadResponseAbort(uint val);

		public abstract void AnswerClientInitiateUploadRequest();

		public abstract void AnswerClientInitiateDownloadRequest(uint val);

		public abstract void StartRefresh();

		public abstract bool WriteStart();

		/// <summary>
		/// WriteSuccess starts true, so no write appears pending. Both timestamps are backdated by
		/// refresh time plus 1000 ms; at tick 20000 with 500 ms refresh they become 18500, 1500 ms
		/// ago. Linking comes last because it needs IndexSubIndex and the key.
		/// </summary>
		protected OdEntBase(CanOpenNode canOpenNode, string key, ushort anIndex, byte aSubIndex, int aRefreshTimeMilliseconds)
		{
			this.NextTick = TimeMgr.CachedTickCount;
			this.WriteSuccess = true;
			this.IndexSubIndex = (int)anIndex * 256 + (int)aSubIndex;
			this.RefreshTimeMs = aRefreshTimeMilliseconds;
			this._key = InternalStr.New(key);
			this.LastRequestTime = TimeMgr.CachedTickCount - aRefreshTimeMilliseconds - 1000;
			this.LastUpdateTime = TimeMgr.CachedTickCount - aRefreshTimeMilliseconds - 1000;
			this.LinkWithCoNode(canOpenNode);
		}

		public string InfoString()
		{
			// Needs a linked node. Node 5, index 0x6041, subindex 2 gives "0x5:6041:2".
			return "0x" + this.TheCanOpenNode.MyNodeId.ToString("X") + ":" + this.Index.ToString("X") + ":" + this.SubIndex.ToString("X");
		}

		/// <summary>
		/// A later entry with the same IndexSubIndex replaces the earlier one in EntriesGlobalDico,
		/// and the same holds for Entries by Key. Before NodeFullyCreated, only the dictionary is
		/// filled. A null node just leaves the entry unlinked.
		/// </summary>
		public void LinkWithCoNode(CanOpenNode node)
		{
			this.TheCanOpenNode = node;
			if (this.TheCanOpenNode == null)
			{
				return;
			}
			if (this.TheCanOpenNode.EntriesGlobalDico.ContainsKey(this.IndexSubIndex))
			{
				this.TheCanOpenNode.EntriesGlobalDico[this.IndexSubIndex] = this;
			}
			else
			{
				this.TheCanOpenNode.EntriesGlobalDico.Add(this.IndexSubIndex, this);
			}
			if (this.TheCanOpenNode.NodeFullyCreated)
			{
				if (this.TheCanOpenNode.Entries.Contains(this.Key))
				{
					this.TheCanOpenNode.Entries.Remove(this.Key);
				}
				this.TheCanOpenNode.Entries.Add(this);
			}
		}

		public void AskRefresh()
		{
			// Only sets a flag; StartRefresh clears it when the read goes out.
			this.ManualReadRequired = true;
		}

		public void UnLinkWithCoNode()
		{
			if (this.TheCanOpenNode == null)
			{
				return;
			}
			// Only this entry's own mappings go: an entry that replaced it keeps its place.
			if (this.TheCanOpenNode.EntriesGlobalDico.ContainsKey(this.IndexSubIndex) && this.TheCanOpenNode.EntriesGlobalDico[this.IndexSubIndex] == this)
			{
				this.TheCanOpenNode.EntriesGlobalDico.Remove(this.IndexSubIndex);
			}
			if (this.TheCanOpenNode.Entries.Contains(this.Key) && (object)this.TheCanOpenNode.Entries[this.Key] == this)
			{
				this.TheCanOpenNode.Entries.Remove(this.Key);
			}
			this.TheCanOpenNode = null;
		}

		public virtual void CopyLiveDataFrom(OdEntBase od)
		{
		}

		public uint TimeMsSinceLastRequest
		{
			get
			{
				return TimeMgr.TimeMsSinceTick(this.LastRequestTime);
			}
		}

		public uint TimeMsSinceLastUpdate
		{
			get
			{
				return TimeMgr.TimeMsSinceTick(this.LastUpdateTime);
			}
		}

		public virtual uint Length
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

		public int LastRequestTime
		{
			get
			{
				return this._lastRequestTime;
			}
			set
			{
				this._lastRequestTime = value;
			}
		}

		public int LastUpdateTime
		{
			get
			{
				return this._lastUpdateTime;
			}
			set
			{
				this._lastUpdateTime = value;
			}
		}

		public bool LastRequestAndUpdateAreAfterTick(int tick)
		{
			// Subtraction instead of a direct comparison keeps the order right across tick
			// wraparound in an unchecked context. After a wrap, LastRequestTime = int.MinValue+10
			// against tick = int.MaxValue-10 gives 21, which is later.
			return this.LastRequestTime - tick > 0 && this.LastUpdateTime - tick > 0;
		}

		public bool LastRequestIsAfterTick(int tick)
		{
			return this.LastRequestTime - tick > 0;
		}

		public bool IsLinked
		{
			get
			{
				return this.TheCanOpenNode != null;
			}
		}

		public EEntState EntState
		{
			// Yields the custom state when that state is not Valid. Otherwise it yields Invalid or
			// Valid from the Valid flag.
			get
			{
				if (this.CustomReturnEntState != null)
				{
					EEntState result = this.CustomReturnEntState();
					if (result != EEntState.Valid)
					{
						return result;
					}
				}
				if (!this.Valid)
				{
					return EEntState.Invalid;
				}
				return EEntState.Valid;
			}
		}

		public bool Valid
		{
			get
			{
				return this._valid;
			}
			set
			{
				this._valid = value;
			}
		}

		public virtual bool DidNotReceivedInitialAnswer
		{
			get
			{
				// True once 10 s pass after the last request with no valid value.
				return !this.Valid && this.TimeMsSinceLastRequest > 10000u;
			}
		}

		public IStrPtr Key
		{
			get
			{
				// Compares by reference with CStrApi.Empty; in that case a key is built each call
				// from IndexSubIndex in hex, 0x604102 giving "604102".
				if ((object)this._key == (object)CStrApi.Empty)
				{
					return InternalStr.New(this.IndexSubIndex.ToString("X"));
				}
				return this._key;
			}
		}

		/// <summary>
		/// OdEnt overrides this with its own field.
		/// </summary>
		public virtual uint CoEntValue { get; set; }

		public string GetStringOrNotAvailable
		{
			get
			{
				// Uses EntState, so a custom state check also hides the value.
				if (this.EntState != EEntState.Valid)
				{
					return EntryHelper.NotAvailable;
				}
				return this.GetString;
			}
		}

		public abstract string GetString { get; }

		public abstract object GetObject { get; }

		public virtual string ValueString
		{
			get
			{
				return this.GetStringOrNotAvailable;
			}
		}

		public virtual object Obj
		{
			get
			{
				return this.GetObject;
			}
		}

		/// <summary>
		/// Nested range checks split the lookup. Code 0 gives an empty string, and any code not
		/// listed gives "Unknown Code".
		/// </summary>
		public string AbortCodeAsString
		{
			get
			{
				uint sdoAbortErrorCode = this.SdoAbortErrorCode;
				if (sdoAbortErrorCode <= 100925511u)
				{
					if (sdoAbortErrorCode <= 84148225u)
					{
						switch (sdoAbortErrorCode)
						{
						case 0u:
							return "";
						case 84082688u:
							return "Toggle bit not changed";
						case 84148225u:
							return "SDO command specifier invalid or unknown";
						}
					}
					else
					{
						switch (sdoAbortErrorCode)
						{
						case 100728832u:
							return "Access to this object is not supported";
						case 100728834u:
							return "Read Only Parameter";
						case 100794368u:
							return "Object Not Found";
						case 100925505u:
							return "The object can not be mapped into the PDO";
						case 100925506u:
							return "The number and/or length of mapped objects would exceed the PDO length";
						case 100925507u:
							return "General parameter incompatibility";
						case 100925511u:
							return "General internal error in device";
						}
					}
				}
				else if (sdoAbortErrorCode <= 101253137u)
				{
					switch (sdoAbortErrorCode)
					{
					case 101056512u:
						return "Access interrupted due to hardware error";
					case 101122064u:
						return "Data type or parameter length do not agree or are unknown";
					case 101122066u:
						return "Data type does not agree, parameter length too great";
					case 101122067u:
						return "Data type does not agree, parameter length too short";
					case 101253137u:
						return "Sub-index not present";
					}
				}
				else
				{
					switch (sdoAbortErrorCode)
					{
					case 101253168u:
						return "General value range error";
					case 101253169u:
						return "Value range error: parameter value too great";
					case 101253170u:
						return "Value range error: parameter value too small";
					case 101318691u:
						return "Resource not available";
					default:
						// The two highest codes are reached through this default branch.
						switch (sdoAbortErrorCode)
						{
						case 134217761u:
							return "Access not possible due to local application";
						case 134217762u:
							return "Access not possible due to current device status";
						}
						break;
					}
				}
				return "Unknown Code";
			}
		}

		public ushort Index
		{
			get
			{
				return (ushort)(this.IndexSubIndex >> 8);
			}
		}

		public byte SubIndex
		{
			get
			{
				return (byte)(this.IndexSubIndex & 255);
			}
		}

		public void ResetWaitTick()
		{
			// Puts the next periodic refresh RefreshTimeMs after now.
			this.NextTick = TimeMgr.CachedTickCount + this.RefreshTimeMs;
		}

		public delegate EEntState ReturnEntState();
	}
}
