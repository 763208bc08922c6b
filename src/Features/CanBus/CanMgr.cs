/*
 * Runs the CAN bus on a periodic feature thread. Each pass lets every non-smart channel exchange
 * frames, then drains every channel's receive queue and routes each frame to the bootloader, the
 * CANopen manager or that channel's extended manager. Channels come from SetPhysicalChannels and
 * must be set before InitFeature, which builds one extended manager per channel in the same order,
 * so channel i uses CanExtendedMgr[i]. On the compact framework a pass can repeat while
 * high-priority frames wait. Channel 0's bit rate is exposed as a configuration entry, and bus
 * problems drive an alarm.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Devices.CanOpen.Landatra.Remote;
using ZalmeMex.Devices.CanOpen.Gardera;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.CanBus
{
	public class CanMgr: CompasFeatureWithThread, IHaveMyLogger
	{
		public override string FeatureDescription()
		{
			return "Create an abstraction layer to manage CAN Bus, with queues for sending and receiving";
		}

		#region public attribute
		public List<PhysicalCANChannel> PhysicalCANChannels;
		public EntUintCfWithOnChange EntBaudRateCan0;

		/// <summary>
		/// Returns null instead of throwing when no channel list has been set or the list is empty.
		/// </summary>
		public PhysicalCANChannel PhysicalCANChannel0
		{
			get
			{
				if (PhysicalCANChannels == null)
				{
					return null;
				}

			   if (PhysicalCANChannels.Count > 0)
			   {
				   return PhysicalCANChannels[0];
			   }
			   return null;
			}
		}

	    /// <summary>
	    /// Works like PhysicalCANChannel0 but for index 1: it returns null unless at least two
	    /// channels exist.
	    /// </summary>
	    public PhysicalCANChannel PhysicalCANChannel1
	    {
	        get
	        {
	            if (PhysicalCANChannels == null)
	            {
	                return null;
	            }

	            if (PhysicalCANChannels.Count > 1)
	            {
	                return PhysicalCANChannels[1];
	            }
	            return null;
	        }
	    }

        public readonly List<CanExtendedMgr> CanExtendedMgr;
		#endregion public attribute


        public void SetPhysicalChannels(List<PhysicalCANChannel> list)
        {
            this.PhysicalCANChannels = list;
        }

		#region constructor
		/// <summary>
		/// Registers with no dependencies, a 10 ms thread period and above-normal priority.
		/// InitFeature may shorten the period later.
		/// </summary>
		public CanMgr(CompasGlobals compasGlobals): base(compasGlobals, "Can Bus Mgr", null, 10,System.Threading.ThreadPriority.AboveNormal)
		{
            this.CanExtendedMgr = new List<CanExtendedMgr>();
            this.DicoCanOpenNode = new DeviceCollection<CanOpenNode>();
            this.DicoNodeCentral = new DeviceCollection<NodeCentral>();
            this.DicoNodeT2S = new DeviceCollection<NodeT2S>();
            this.DicoNodeMcu = new DeviceCollection<NodeMcu>();

			this.LogCanRawAll = new CircularLogCanRaw("Can All", 1000);
			InitLogger("can",200);
			EntBaudRateCan0 = new EntUintCfWithOnChange(125, 125, 1000,OnChangeBaudRateCan0);
		    compasGlobals.LogMgr.RegisterLogger(LogCanRawAll);
		}
		#endregion constructor

	    /// <summary>
	    /// Applies the new rate to channel 0, then writes back the rate the channel reports, so the
	    /// entry shows what the channel took rather than what was requested. With no channel 0, the
	    /// entry keeps the requested value.
	    /// </summary>
	    private void OnChangeBaudRateCan0()
	    {
	        Console.WriteLine("OnChangeBaudrate");
	        if (PhysicalCANChannel0 != null)
	        {
	            PhysicalCANChannel0.ChangeBaudRateKbps(EntBaudRateCan0.Value);
	            EntBaudRateCan0.Value = PhysicalCANChannel0.BaudrateKbps;
	        }
	    }
		#region private method
        protected override void StopFeature()
		{
		    foreach (var physicalCanChannel in PhysicalCANChannels)
		    {
                physicalCanChannel.Stop();
		    }
		}

		protected override void InitFeature()
		{
		    // On a PC the period drops from 10 ms to 1 ms. Reading CompasThread here registers the
		    // thread if that has not happened yet.
		    if (PlatformMgr.CompasMode == CompasMode.Pc)
		    {
		        CompasThread.ChangePeriodMs(1);
		    }
		    
			for (int i = 0; i < PhysicalCANChannels.Count; i++)
			{
				if (i == 0)
				{
				    // Seeds the configuration entry from the rate channel 0 is actually using.
				    EntBaudRateCan0.Value = PhysicalCANChannel0.BaudrateKbps;
				}
				// One extended manager is added per channel, in channel order. ProcessMessage
				// indexes this list by channel number, so frames can only be routed after this
				// loop has run.
				this.CanExtendedMgr.Add(new CanExtendedMgr(CompasGlobals));
			    // Smart channels get their own poll thread, and ReadWriteCANMsgs skips them. Their
			    // receive queues are still drained by ProcessQueudCANMessages.
			    if (PhysicalCANChannels[i].IsSmart)
			    {
			        PhysicalCANChannels[i].InitPollThread();
			    }
			}
		}

		public override void ThreadFunction()
		{
			DecodeNewCanMsgAndSendNewMsg();
		}

	    /// <summary>
	    /// Returns true while fewer than 2 ms have passed since startTickLoop. For a start of 1000,
	    /// a tick count of 1001 gives true and 1002 gives false.
	    /// </summary>
	    private bool TimeLeftForCANMessageProcessing(int startTickLoop)
	    {
	        return Environment.TickCount - startTickLoop < 2;
	    }

		private void DecodeNewCanMsgAndSendNewMsg()
		{
		    if (PhysicalCANChannels.Count == 0)
		    {
		        return;
		    }

		    int startTickLoop = TimeMgr.CachedTickCount;

		    //Loop one time, even if we don't have much time left
		    DecodeNewCanMsgAndSendNewMsgOnceLoop();

		    //We only loop if we run on CF, and if there is some time since we started the loop
		    //If we have less than 2ms, we don't loop
		    if (PlatformMgr.IsRunningOnCf)
		    {



                // CheckTimeOut runs first on every pass, and the 2 ms budget is checked only if it
                // returns true; a second pass follows only when both hold. While high-priority
                // frames are still queued, up to three more passes follow, each after a 1 ms
                // sleep. If frames remain after the third, the method returns and they wait for
                // the next thread cycle.
                if (CompasGlobals.CanOpenMgr.LssMaster.CheckTimeOut() && TimeLeftForCANMessageProcessing(startTickLoop))
                {
		            DecodeNewCanMsgAndSendNewMsgOnceLoop();
		            int i = 3;
		            while (HighPriorityMessageToSend())
		            {
		                if (i > 0)
		                {
		                    System.Threading.Thread.Sleep(1);
		                    i--;
		                    DecodeNewCanMsgAndSendNewMsgOnceLoop();
		                }
		                else
		                {
		                    return;
		                }
		            }
		        }
		    }
		    else
		    {
                // Off the compact framework there is a single pass. The LSS timeout check still
                // runs every cycle, but its result is not used.
                CompasGlobals.CanOpenMgr.LssMaster.CheckTimeOut();

            }
		}

        /// <summary>
        /// Exceptions from either step are logged and swallowed, so one failing pass does not stop
        /// the feature thread. A throw while reading skips queue processing for that pass.
        /// </summary>
        private void DecodeNewCanMsgAndSendNewMsgOnceLoop()
        {
            try
            {
                ReadWriteCANMsgs();
                ProcessQueudCANMessages();
            }
            catch(Exception e)
            {
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            }
        }
	    
        /// <summary>
        /// Drains channels in index order, emptying each queue before moving to the next. Because
        /// each message has its own try block, a frame that throws is logged and the rest of the
        /// queue is still processed.
        /// </summary>
        private void ProcessQueudCANMessages()
        {
            for (int i = 0; i < PhysicalCANChannels.Count; i++)
            {
                while (PhysicalCANChannels[i].GetQueuedMsgSize() > 0)
                {
                    try
                    {
                        CanMsg newCANMessage = PhysicalCANChannels[i].GetQueuedMsg();
                        ProcessMessage(newCANMessage, i);
                    }
                    catch (Exception e)
                    {
                        CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
                    }
                }
            }
        }

        /// <summary>
        /// Only channel 0 at 125 kbps separates bootloader, extended and CANopen frames. Every
        /// frame on another channel, or on channel 0 at any other rate, goes to that channel's
        /// extended manager.
        /// </summary>
        private void ProcessMessage(CanMsg newCANMessage, int channel)
        {
            if (newCANMessage == null)
            {
                return;
            }
            if (channel == 0 && EntBaudRateCan0.Value == 125)
            {
                //Bootloader is only on CAN0
                if (newCANMessage.Id == 0x6FB || newCANMessage.Id == 0x6FE)
                {
                    CompasGlobals.CanBootloader.ProcessMessage(newCANMessage);
                }
                else if (newCANMessage.Id >= 0x800 || newCANMessage.MsgType == CanMsg.MsgtypeExtended)
                {
                    //Each external protocol has to register in the feature management to be active
                    //No register, no decode
                    this.CanExtendedMgr[channel].DecodeCanExtMsg(newCANMessage);
                }
                else
                {
                    // Frames that reach this branch are wrapped as CANopen messages. Types the
                    // factory reports as Unknown are not decoded, but FreeRessource is called on
                    // the wrapper either way.
                    CanOpenMsg canOpenMsg = CanOpenMsg.FactoryCreate(newCANMessage);
                    if (canOpenMsg.MsgType != CanOpenMsg.CanOpenMsgType.Unknown)
                    {
                        CompasGlobals.CanOpenMgr.DecodeCANOpenMsg(canOpenMsg);
                    }
                    canOpenMsg.FreeRessource();
                }
            }
            else
            {
                this.CanExtendedMgr[channel].DecodeCanExtMsg(newCANMessage);
            }
            // The frame goes back to the object pool here, so no handler may keep a reference to
            // it after its call returns. A later CreateFactory can hand the same object out again.
            newCANMessage.FreeRessource();
        }
		private bool HighPriorityMessageToSend()
		{
		    int nbMessageQueueHighPriority = GetQueuedMsgToSendHpSize();
			return nbMessageQueueHighPriority > 0;
		}

        /// <summary>
        /// Reports a problem when there are no channels at all, or when any channel flags one.
        /// </summary>
        private bool CanBusProblem
		{
			get
			{
			    if (PhysicalCANChannels.Count == 0)
			    {
			        return true;
			    }

			    foreach (var physicalCanChannel in PhysicalCANChannels)
			    {
			        if (physicalCanChannel.CanBusProblem)
			        {
			            return true;
			        }
			    }
			    return false;
			}
		}

        /// <summary>
        /// Counts calls to ReadWriteCANMsgs. At counts 0, 200, 400 and so on, every channel updates
        /// its statistics, so this includes the very first call.
        /// </summary>
        private int counter = 0;
        private void ReadWriteCANMsgs()
        {
            foreach (PhysicalCANChannel channel in PhysicalCANChannels)
            {
                if (!channel.IsSmart)
                {
                    channel.ReadWriteCANMsgs();
                }

                if (counter%200 == 0)
                {
                    channel.UpdateStats();
                }
            }
            counter++;
        }

        private int GetQueuedMsgToSendHpSize()
        {
            int nb = 0;
            foreach (PhysicalCANChannel channel in PhysicalCANChannels)
            {
                nb += channel.GetQueuedMsgToSendHpSize();
            }
            return nb;
        }

        /// <summary>
        /// The channel number is checked against the channel count. For an absent channel, the
        /// frame is dropped and only an error is logged.
        /// </summary>
        public void AddToPrioritySendMessageQueue(uint channel, uint id, byte len, byte[] datas, byte msgType)
        {
            if(PhysicalCANChannels.Count > channel)
            {
                PhysicalCANChannels[(int)channel].AddToPrioritySendMessageQueue( id, len, datas, msgType);
            }
            else
            {
                Logger.Error("Trying to send to absent CAN Channel");
            }
        }

        public void AddToPrioritySendMessageQueue(uint channel, uint id, byte len, byte[] datas)
        {
            if (PhysicalCANChannels.Count > channel)
            {
                PhysicalCANChannels[(int)channel].AddToPrioritySendMessageQueue(id, len, datas);
            }
            else
            {
                Logger.Error("Trying to send to absent CAN Channel");
            }
        }


        public void AddSimulatedReceivedMsg(CanMsg aCANMsg)
        {
            PhysicalCANChannel0.AddSimulatedReceivedMsg(aCANMsg);
        }

		#endregion private method

		#region public method
		public readonly CircularLogCanRaw LogCanRawAll;

        public DeviceCollection<CanOpenNode> DicoCanOpenNode;
        public DeviceCollection<NodeCentral> DicoNodeCentral;
        public DeviceCollection<NodeT2S> DicoNodeT2S;
        public DeviceCollection<NodeMcu> DicoNodeMcu;


        public void BindAl1(Equipment bindedEqu)
		{
			// Alarm 1 stays active while HasCanBusProblem reports a bus problem on any channel.
			ElementAlarm alarm = new ElementAlarm(bindedEqu, 1, CStrGeneric.Failure, CStrGeneric.Inventory, CStrGeneric.CanBus, SomeEnum.SeverityType.Major, 0, HasCanBusProblem, "This alarm is active when there is a problem with the CAN Bus.");
            alarm.Fixing = "Check CAN Bus connection";
		}

		public void BindCf190To200(Equipment bindedEqu)
		{
            // The bit rate entry, element 190, is exposed only on these platforms. Element 195 for
            // extension protocols is added on every platform.
            if (PlatformMgr.IsRunningOnInview || PlatformMgr.CompasMode == CompasMode.Pc || PlatformMgr.CompasMode == CompasMode.PcEmulator)
            {
                ElementConfig elem = new ElementConfig(bindedEqu, 190, CStrGeneric.Bitrate, CStrGeneric.Inventory, CStrGeneric.CanBus, Unit.NoneNumber, EntBaudRateCan0, "BitRate for CAN0: most common are 125,250,500,1000");
                elem.Unit = Unit.KiloBitsPerSecond;
            }

            new ElementConfig(bindedEqu, 195, CStrSite.ExtensionsConfiguration, CStrGeneric.Inventory, CStrGeneric.CanBus, Unit.None, CompasGlobals.FeatureMgr.EntCanExtensionsFeatures, "Enable specific CAN Protocols for third party devices support (on CAN0)");


		}


		private bool HasCanBusProblem()
		{
			return CompasGlobals.CanMgr.CanBusProblem;
		}

		#endregion public method


	}
}
