/*
 * Holds two lists of power-plan holders, one for producers and one for consumers, each sized by a
 * configurable count. Day and intraday plans arrive through XML and JSON API requests. Each plan
 * is routed by EAN and unit name to the matching holder and merged into that holder's command. A
 * scheduled refresh runs every 1000 ms: it advances a box heartbeat, makes each holder apply its
 * plan, and publishes JSON measurements over MQTT. When the license option is present, it also
 * publishes a heartbeat and an XML health check. Start must run before the API handlers and
 * Refresh, because it sets the globals, counts, lists and elements they use; Stop unlinks the
 * elements and unregisters the refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Pms;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.SiteMgr;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Xml;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using ZalmeMex.Optimization;
using ZalmeMex.Features.Json;
using ZalmeMex.Products;
using ZalmeMex.Inventory;
using ZalmeMex.WebSrv.Content;
using ScheduledFunction = ZalmeMex.Features.Scheduler.ScheduledFunction;
using Unit = ZalmeMex.Elements.Unit;
using Encoding = System.Text.Encoding;

namespace ZalmeMex.PmsFeatures.PowerPlan
{
    /// <summary>
    /// This Pms feature collects data and set setpoints related to power planning management.
    /// </summary>
    public class PmsPowerPlanning : PmsFeature
    {
        /// <summary>
        /// Name passed to the base feature constructor.
        /// </summary>
        public const string PmsFeatureName = "PowerPlan";
        /// <summary>
        /// Refresh sets the status to OK at the end of every pass that completes; Unknown is the
        /// starting value.
        /// </summary>
        public enum EBoxStatus { Unknown, Error, OK}

        public override DevMaturity Maturity { get => PmsFeatureMaturity.CustomerSpecific; }

        public override string DescriptionSummary => "Power Planning for Producers and Consumers, with XML and JSON api";

        /// <summary>
        /// Assigned from the globals' device inventory in Start.
        /// </summary>
        public DeviceInventory SiteMgr;
        /// <summary>
        /// Kept in step with EntNumberOfProducer by UpdatePlanList; the holder at index k is
        /// numbered k+1 and named "Producer k+1".
        /// </summary>
        public readonly List <PowerPlanningHolder> PlanGenerators = new List<PowerPlanningHolder>();
        /// <summary>
        /// Kept in step with EntNumberOfConsumer the same way, with holders named "Consumer n".
        /// </summary>
        public readonly List<PowerPlanningHolder> PlanLoads = new List<PowerPlanningHolder>();

        /// <summary>
        /// Incoming plans whose EAN equals this value go to producer holders. Because the producer
        /// EAN is checked first, a plan matching both EANs is only ever offered to producers.
        /// </summary>
        public EntStringCf EntEanProducer = new EntStringCf("");
        public EntStringCf EntEanConsumer = new EntStringCf("");

        /// <summary>
        /// Counted in refresh passes, not in clock time: a plan is published when _counter is a
        /// multiple of this value. With the 1000 ms schedule, 4 means roughly every 4 s. 0 disables
        /// publishing, and the range is 0 to 7200.
        /// </summary>
        public EntUintCf EntMqttPublishInterval = new EntUintCf(4, 0, 7200);
        public EntUintCf EntMqttCompasHearbeatInterval = new EntUintCf(5, 0, 7200);
        /// <summary>
        /// Unlike the two intervals above, this one is measured with tickCompasHealthCheck as value
        /// × 1000 ms; for example, 60 gives one XML health check per 60 s.
        /// </summary>
        public EntUintCf EntMqttCompasHealthCheck = new EntUintCf(60, 0, 7200);
        public EntStringEnum<EBoxStatus> EntBoxStatus = new EntStringEnum<EBoxStatus>(EBoxStatus.Unknown,
            new Dictionary<EBoxStatus, IStrPtr>
            {
                {EBoxStatus.Unknown, CStrGeneric.Unknown},
                {EBoxStatus.Error, CStrGeneric.Error},
                {EBoxStatus.OK, CStrGeneric.Ok},
            });

        /// <summary>
        /// Created in Start with default 2 and range 0 to 16; each change calls UpdatePlanList,
        /// which grows or shrinks PlanGenerators.
        /// </summary>
        public EntUintCfWithOnChange EntNumberOfProducer;
        public EntUintCfWithOnChange EntNumberOfConsumer;
        /// <summary>
        /// Advanced once per refresh and wrapped back to 0 after 0xFFFF. The PLC heartbeat is
        /// written only through UpdatePlcHeartBeat.
        /// </summary>
        public EntUInt EntHeartBeatBox = new EntUInt(0);
        public EntUInt EntHeartBeatPlc = new EntUInt(0);

        /// <summary>
        /// Built in Start and set to null in Stop.
        /// </summary>
        public PowerPlanningElements _powerPlanningElements;
 
        /// <summary>
        /// Fragment conformance lets a request body that is an XML fragment, not a full document,
        /// be read. Whitespace and comments are skipped so the PowerPlanning parser sees only
        /// content nodes.
        /// </summary>
        private readonly XmlReaderSettings _settingsXmlReader = new XmlReaderSettings
        {
            ConformanceLevel = ConformanceLevel.Fragment,
            IgnoreWhitespace = true,
            IgnoreComments = true
        };

        private CompasGlobals _compasGlobals;
        /// <summary>
        /// Number of completed refresh passes; it is incremented as the last step of Refresh, so
        /// the first pass sees 0 and publishes at once on every enabled counter-based interval.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Starts unstarted, so the first licensed refresh with a non-zero interval sends the XML
        /// health check immediately.
        /// </summary>
        private ElapsedPeriodHelper tickCompasHealthCheck = new ElapsedPeriodHelper();

        public PmsPowerPlanning() : base(PmsFeatureName)
        {
        }

        /// <summary>
        /// Every request is stamped with the same cached time and merged into the matching holder's
        /// intraday command. The reply reports how many requests found a holder: for example, 3
        /// requests of which 2 match give {"processed":2}.
        /// </summary>
        public string UpdateCommandRequestJson(string path, string sb)
        {
            var listPowerPlanningReq = JsonHelper.Deserialize<List<PowerPlanSetpointReq>>(sb);
            
            var now = TimeMgr.CachedNow;
            int processed = 0;

            foreach (var planJson in listPowerPlanningReq)
            {
                PowerPlanning plan= new PowerPlanning(planJson, now);
                if (MergeIntraday(plan, path)) processed++;
            }
            return "{\"processed\":" + processed + "}";
        }

        /// <summary>
        /// Uses the first holder whose unit name matches. It returns false when the EAN matches
        /// neither configured EAN or when no holder in the chosen list has that unit name; the plan
        /// is then dropped.
        /// </summary>
        private bool MergeIntraday(PowerPlanning newCr, string path)
        {
            if (newCr.Ean == EntEanProducer.Value)
            {
                foreach (PowerPlanningHolder holder in PlanGenerators)
                {
                    if (newCr.UnitName == holder.EntUnitName.Value)
                    {
                        holder.IntraDayCommand.MergeWith(newCr);
                        return true;
                    }
                }                                
            }
            else if (newCr.Ean == EntEanConsumer.Value)
            {
                foreach (PowerPlanningHolder holderLoad in PlanLoads)
                {
                    if (newCr.UnitName == holderLoad.EntUnitName.Value)
                    {
                        holderLoad.IntraDayCommand.MergeWith(newCr);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Logs the raw request and dispatches on the exact path. The day and intraday paths parse
        /// one PowerPlanning from the body and merge it into the matching holder's command. The
        /// health-check path replies without reading the body, and any other path gets an error
        /// element.
        /// </summary>
        public string UpdateCommandRequestXml(string path, string sb)
        {
            _compasGlobals.LogMgr.LogApi.Notice("API REQUEST: " + path + " :\r\n" + sb);
            // The reader is created for every path but is consumed only by the two command
            // branches.
            XmlReader xreader = XmlReader.Create(new StringReader(sb), _settingsXmlReader);
            string responseString;

            if (path == "/Syneno/DayCommand")
            {
                PowerPlanning newCr = new PowerPlanning(xreader);
                
                // The producer EAN is checked before the consumer EAN, as in MergeIntraday.
                if (newCr.Ean == EntEanProducer.Value)
                {
                    foreach (PowerPlanningHolder holder in PlanGenerators)
                    {
                        if (newCr.UnitName == holder.EntUnitName.Value)
                        {
                            holder.DayCommand.MergeWith(newCr);
                            responseString = newCr.GetResponse();
                            _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + responseString);
                            return responseString;
                        }
                    }
                }
                else if (newCr.Ean == EntEanConsumer.Value)
                {
                    foreach (PowerPlanningHolder holderLoad in PlanLoads)
                    {
                        if (newCr.UnitName == holderLoad.EntUnitName.Value)
                        {
                            holderLoad.DayCommand.MergeWith(newCr);
                            responseString = newCr.GetResponse();
                            _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + responseString);
                            return responseString;
                        }
                    }
                }
                // Reached when the EAN matches neither list or no unit name matches; unlike the
                // matched replies, this one is returned without being logged.
                return GetResponseDoesNotMatch(newCr.Ean, newCr.UnitName);
            }
            
            if (path == "/Syneno/IntraDayCommand")
            {
                PowerPlanning newCr = new PowerPlanning(xreader);
                if (newCr.Ean == EntEanProducer.Value)
                {
                    foreach (PowerPlanningHolder holder in PlanGenerators)
                    {
                        if (newCr.UnitName == holder.EntUnitName.Value)
                        {
                            // The first intraday plan for a holder is stored as-is, and later ones
                            // are merged into it, so the holder keeps one accumulated intraday
                            // command.
                            if (holder.IntraDayCommand == null) holder.IntraDayCommand = newCr;
                            else holder.IntraDayCommand.MergeWith(newCr);
                            responseString = newCr.GetResponse();
                            _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + responseString);
                            return responseString;
                        }
                    }
                }
                else if (newCr.Ean == EntEanConsumer.Value)
                {
                    foreach (PowerPlanningHolder holderLoad in PlanLoads)
                    {
                        if (newCr.UnitName == holderLoad.EntUnitName.Value)
                        {
                            if (holderLoad.IntraDayCommand == null) holderLoad.IntraDayCommand = newCr;
                            else holderLoad.IntraDayCommand.MergeWith(newCr);
                            responseString = newCr.GetResponse();
                            _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + responseString);
                            return responseString;
                        }
                    }
                }
                // Same no-match reply as for day commands.
                return GetResponseDoesNotMatch(newCr.Ean, newCr.UnitName);
            }

            if (path == "/Syneno/HealthCheckRequest")
            {
                responseString = GetResponseHealthCheck();
                _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + responseString);
                return responseString;
            }

            // Any path other than the three above, including different letter case, ends here.
            responseString = "<ERROR>INVALID REQUEST</ERROR>";
            _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + responseString);
            return responseString;
        }

        /// <summary>
        /// Formatting false with the culture and lowercasing it gives "false" in commandsProcessed;
        /// the EAN and unit name are echoed as received.
        /// </summary>
        private string GetResponseDoesNotMatch(string ean, string unitName)
        {
            return @"<CommandResponse><EAN>" + ean + "</EAN><unitName>" + unitName +
                   "</unitName><commandsProcessed>" + false.ToString(StringMgr.TheCultureInfo).ToLower() + "</commandsProcessed></CommandResponse>";
        }

        private string GetResponseHealthCheck()
        {
            // Always reports the producer EAN with Online set to "true", whatever the state of the
            // holders.
            return @"<CommandResponse><EAN>" + EntEanProducer.Value + "</EAN><Online>" + true.ToString(StringMgr.TheCultureInfo).ToLower() + "</Online></CommandResponse>";
        }

        /// <summary>
        /// Writes one HealthCheck root with each producer holder's entry followed by each consumer
        /// holder's entry. The caller owns the returned stream: Refresh disposes it and reads it
        /// with ToArray, which copies the whole buffer whatever the stream position is.
        /// </summary>
        public MemoryStream GetHealthCheckMessageXml()
        {
            MemoryStream ms = new MemoryStream();
            using (XmlWriter xw = XmlWriter.Create(ms, XmlGenerator.DefaultXmlWriterSettings))
            {
                xw.WriteStartDocument(true);
                xw.WriteStartElement("HealthCheck");
                foreach (PowerPlanningHolder holder in PlanGenerators)
                {
                    holder.AppendXmlHealthCheckMessage(xw, EntEanProducer.Value);
                }
                foreach (PowerPlanningHolder holderLoad in PlanLoads)
                {
                    holderLoad.AppendXmlHealthCheckMessage(xw, EntEanConsumer.Value);
                }
                xw.WriteEndElement();
                xw.WriteEndDocument();
                xw.Flush();
                xw.Close();
            }
            return ms;
        }

        /// <summary>
        /// Builds a timestamped object with a measurements array that always has two entries,
        /// producer then consumer. Each entry carries its EAN, a type, and one unit per holder, so
        /// a count of 0 gives an empty units list, not a missing entry.
        /// </summary>
        public StringBuilder GetHealthCheckMessageJson()
        {
            var json = new JsonSimple();
            // The timestamp comes from the cached clock as UTC ISO text, so every holder in one
            // message shares it.
            json.Add("timestamp", TimeMgr.CachedNow.ToStringKindUtcToIso());

            var measurements = new List<JsonSimple>();
            var producer = new JsonSimple();
            producer.Add("ean", EntEanProducer.Value);
            producer.Add("type", "producer");
            var unitsProd = new List<JsonSimple>();
            foreach (PowerPlanningHolder holder in PlanGenerators)
            {
                var h = holder.GetSimpleJson(EntEanProducer.Value);
                unitsProd.Add(h);
            }

            producer.Add("units", unitsProd);
            measurements.Add(producer);

            var consumer = new JsonSimple();
            consumer.Add("ean", EntEanConsumer.Value);
            consumer.Add("type", "consumer");
            var unitsCons = new List<JsonSimple>();
            foreach (PowerPlanningHolder holder in PlanLoads)
            {
                var h = holder.GetSimpleJson(EntEanConsumer.Value);
                unitsCons.Add(h);
            }

            consumer.Add("units", unitsCons);
            measurements.Add(consumer);
            json.Add("measurements", measurements);
            return json.GetStringBuilder(false);
        }

        /// <summary>
        /// The order matters. The globals must be set before UpdatePlanList, because new holders
        /// link to the site's energy system. The count entities must exist before UpdatePlanList
        /// reads them. The element collection is built after the holders and counts it exposes, and
        /// the refresh is scheduled last.
        /// </summary>
        public override void Start()
        {
            _compasGlobals = PmsMgr.CompasGlobals;
            SiteMgr = _compasGlobals.Devices;
            EntNumberOfProducer = new EntUintCfWithOnChange(2, 0, 16, UpdatePlanList);
            EntNumberOfConsumer = new EntUintCfWithOnChange(2, 0, 16, UpdatePlanList);
            // Builds the default 2 producer and 2 consumer holders; later count changes go through
            // the entities' change callback.
            UpdatePlanList();
            _powerPlanningElements = new PowerPlanningElements(this);
            _powerPlanningElements.InitAndGetCollection(null, 490).LinkWithEquipment(_compasGlobals.Site.EnergySystem1);
            // Runs Refresh every 1000 ms, which is the unit of the counter-based publish
            // intervals.
            _scf = PmsMgr.RegisterScheduledFunction("Power Planning Update", Refresh, 1000);

        }

        /// <summary>
        /// Each step tolerates a Start that did not get as far as creating the elements or the
        /// scheduled function.
        /// </summary>
        public override void Stop()
        {
            _powerPlanningElements?.UnlinkWithEquipment(true);
            if (_scf != null) PmsMgr.UnRegisterScheduledFunction(_scf);
            _powerPlanningElements = null;
        }

        /// <summary>
        /// Accepts text parsed as an unsigned 16-bit value from 0 to 65535 and stores it in
        /// EntHeartBeatPlc. Anything that fails to parse returns BadArgument and leaves the stored
        /// value unchanged.
        /// </summary>
        public SetValueCode UpdatePlcHeartBeat(string v)
        {
            ushort newHeartBeat = 0;

            bool set = v.TryParseAndWriteUShort(ref newHeartBeat, 0, 65535);
            if (set)
            {
                EntHeartBeatPlc.Value = newHeartBeat;
                return SetValueCode.CommandExecuted;
            }

            return SetValueCode.BadArgument;
        }

        /// <summary>
        /// The first id of the plan holders' elements on the energy system (PowerPlanningHolder.InitElements:
        /// producers from 1010, consumers from 1060).
        /// </summary>
        private const uint PlanElementsBaseId = 1000;

        /// <summary>
        /// Exposes the feature's heartbeats, status, MQTT intervals, EANs and counts as elements on
        /// the energy system, plus a control that clears every plan.
        /// </summary>
        public class PowerPlanningElements : LinkableCollectionWithSameStartId
        {
            private PmsPowerPlanning _pmsPowerPlanning;

            public PowerPlanningElements(PmsPowerPlanning pmsPowerPlanning)
                : base(CStrGeneric.PowerManagement, CStrGeneric.PowerPlanning)
            {
                _pmsPowerPlanning = pmsPowerPlanning;
            }

            public ElementDescription EdEanProducer;
            public ElementDescription EdEanConsumer;
            public ElementConfig EcCountProducer;
            public ElementConfig EcCountConsumer;
            public ElementControl ECoClearAllPlanning;
            /// <summary>
            /// Element ids: data at 0, 1 and 2; the PLC heartbeat control at 2; MQTT configs from 0
            /// in their own subgroup; producer EAN and count at 10; consumer EAN and count at 60;
            /// the clear-all control at 15.
            /// </summary>
            protected override void InitWithoutIdShifts()
            {
                uint i = 0;
                new ElementData(this, i++, InternalStr.New("Box Status"), Unit.NoneNumber, _pmsPowerPlanning.EntBoxStatus, RecordMode.DisabledByDefault);
                new ElementData(this, i++, InternalStr.New("Box Heartbeat"), Unit.NoneNumber, _pmsPowerPlanning.EntHeartBeatBox, RecordMode.DisabledByDefault);
                new ElementData(this, i++, InternalStr.New("PLC Heartbeat"), Unit.NoneNumber, _pmsPowerPlanning.EntHeartBeatPlc, RecordMode.DisabledByDefault);
                // After three increments i is 3, so i - 1 gives this control id 2, the same id as
                // the PLC heartbeat data; values written through it go to UpdatePlcHeartBeat.
                ElementControl(i - 1, InternalStr.New("Update PLC Heartbeat"), Group, Subgroup, _pmsPowerPlanning.UpdatePlcHeartBeat, "", _pmsPowerPlanning.EntHeartBeatPlc);
                var subgroupMqtt = InternalStr.New("MQTT Parameters");
                // Ids restart at 0 for the MQTT configs: 0 is the JSON interval, and 1 and 2 are
                // the licensed intervals.
                i = 0;
                new ElementConfig(this, i++, InternalStr.New("JSON Measurements Publish Interval"), Group, subgroupMqtt, Unit.Second, _pmsPowerPlanning.EntMqttPublishInterval,
                    "The number of second between 2 sending of MQTT measurements message. Setting to 0 disable the publish.");
                // Without the license option these two configs are not created, and Refresh also
                // skips the heartbeat and health-check publishes, so their values have no effect.
                if (_pmsPowerPlanning._compasGlobals.MyLicense.HasOption(LicInfo.Syneno))
                {
                    new ElementConfig(this, i++, InternalStr.New("Heartbeat Publish Interval"), Group, subgroupMqtt, Unit.Second, _pmsPowerPlanning.EntMqttCompasHearbeatInterval,
                        "The number of second between 2 sending of MQTT heartbeat message. Setting to 0 disable the publish.");
                    new ElementConfig(this, i++, InternalStr.New("XML Health Check Publish Interval"), Group, subgroupMqtt, Unit.Second, _pmsPowerPlanning.EntMqttCompasHealthCheck,
                        "The number of second between 2 sending of MQTT XML HealthCheck message. Setting to 0 disable the publish.");
                }
                uint baseSubgroup = 10;
                EdEanProducer = new ElementDescription(this, baseSubgroup, CStrGeneric.Ean, Group, CStrGeneric.Producers, _pmsPowerPlanning.EntEanProducer,
                    "The EAN related to the power generator") { InDashboardDefault = true };
                EcCountProducer = new ElementConfig(this, baseSubgroup, CStrGeneric.Count, Group, CStrGeneric.Producers, Unit.NoneNumber, _pmsPowerPlanning.EntNumberOfProducer,
                    "The number of planning to manage");
                uint consumerSubgroup = 50;
                // 10 + 50 puts the consumer EAN and count at id 60, mirroring the producers at 10.
                EdEanConsumer = new ElementDescription(this, baseSubgroup + consumerSubgroup, CStrGeneric.Ean, Group, CStrGeneric.Consumers, _pmsPowerPlanning.EntEanConsumer,
                    "The EAN related to the power consumer (loads)") { InDashboardDefault = true };
                EcCountConsumer = new ElementConfig(this, baseSubgroup + consumerSubgroup, CStrGeneric.Count, Group, CStrGeneric.Consumers, Unit.NoneNumber, _pmsPowerPlanning.EntNumberOfConsumer,
                    "The number of planning to manage");
                // Id 15 is baseSubgroup + 5; no subgroup is given.
                ECoClearAllPlanning = ElementControl(baseSubgroup + 5, InternalStr.New("Clear All Planning"), Group, null, clearAll, "Clear All Planning", null);

            }

            /// <summary>
            /// Clears the day and intraday commands of every producer holder, then every consumer
            /// holder. An exception is logged and returns CommandError, and holders cleared before
            /// the failure stay cleared.
            /// </summary>
            private SetValueCode clearAll(string arg)
            {
                try
                {
                    foreach (var powerPlanningHolder in _pmsPowerPlanning.PlanGenerators)
                    {
                        powerPlanningHolder.DayCommand.Clear();
                        powerPlanningHolder.IntraDayCommand.Clear();
                    }

                    foreach (var powerPlanningHolder in _pmsPowerPlanning.PlanLoads)
                    {
                        powerPlanningHolder.DayCommand.Clear();
                        powerPlanningHolder.IntraDayCommand.Clear();
                    }
                }
                catch (Exception ex)
                {
                    _pmsPowerPlanning._compasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                    return SetValueCode.CommandError;
                }
                return SetValueCode.CommandExecuted;
            }
        }

        #region PublishMqtt

        /// <summary>
        /// Grows or shrinks each list to its configured count. Removal always takes the last holder
        /// and unlinks it, and new holders are numbered Count + 1, so numbers stay contiguous. For
        /// example, with 3 producers a count of 1 removes holders 3 then 2, and a count of 4 then
        /// adds holders 2, 3 and 4.
        /// </summary>
        private void UpdatePlanList()
        {
            while (PlanGenerators.Count > EntNumberOfProducer.Value)
            {
                PowerPlanningHolder planningHolder = PlanGenerators[PlanGenerators.Count - 1];
                planningHolder.Unlink();
                PlanGenerators.Remove(planningHolder);
            }
            while (PlanGenerators.Count < EntNumberOfProducer.Value)
            {
                uint counter = (uint)(PlanGenerators.Count + 1);
                var planning = new PowerPlanningHolder(counter, "Producer " + counter, PowerPlanningHolder.EPlanType.Producer, _compasGlobals.Site.EnergySystem1);
                PlanGenerators.Add(planning);
                // Every holder gets the same base id; per the PlanElementsBaseId comment,
                // InitElements places producers from 1010 and consumers from 1060.
                planning.InitElements(_compasGlobals.Site.EnergySystem1, PlanElementsBaseId);
            }

            while (PlanLoads.Count > EntNumberOfConsumer.Value)
            {
                PowerPlanningHolder planningHolderLoad = PlanLoads[PlanLoads.Count - 1];
                planningHolderLoad.Unlink();
                PlanLoads.Remove(planningHolderLoad);
            }
            while (PlanLoads.Count < EntNumberOfConsumer.Value)
            {
                uint counterLoad = (uint)(PlanLoads.Count + 1);
                var planningLoad = new PowerPlanningHolder(counterLoad, "Consumer " + counterLoad, PowerPlanningHolder.EPlanType.Consumer, _compasGlobals.Site.EnergySystem1);
                PlanLoads.Add(planningLoad);
                planningLoad.InitElements(_compasGlobals.Site.EnergySystem1, PlanElementsBaseId);
            }

        }

        private ScheduledFunction _scf;

        /// <summary>
        /// One pass of the scheduled function. It advances the box heartbeat and lets every holder
        /// apply its plan. It then publishes according to the intervals and license, and finally
        /// marks the box OK and advances _counter. An exception thrown outside the JSON try block
        /// ends the pass before the status and counter updates.
        /// </summary>
        private void Refresh()
        {
            // The 0xFFFF wrap keeps the heartbeat within 16 bits, so it counts 0, 1, …, 65535, 0.
            if (EntHeartBeatBox.Value == 0xFFFF) EntHeartBeatBox.Value = 0;
            else EntHeartBeatBox.Value += 1;
            foreach (PowerPlanningHolder holder in PlanGenerators)
            {
                holder.UpdateWithPlan();
            }
            foreach (PowerPlanningHolder holderLoad in PlanLoads)
            {
                holderLoad.UpdateWithPlan();
            }

            // Example with the default interval 4: passes with _counter 0, 4 and 8 publish, passes
            // 1 to 3 do not.
            if (EntMqttPublishInterval.Value != 0 && (_counter % EntMqttPublishInterval.Value) == 0)
            {
                try
                {
                    var str = GetHealthCheckMessageJson().ToString();
                    // The same measurements go to both MQTT clients on the same topic, each only
                    // if connected.
                    _compasGlobals.CompasMqtt.PublishInCLusterCompasClientIdIfConnected("power_planning/measurements", Encoding.UTF8.GetBytes(str));
                    _compasGlobals.CompasMqtt2.PublishInCLusterCompasClientIdIfConnected("power_planning/measurements", Encoding.UTF8.GetBytes(str));
                }
                catch (Exception ex)
                {
                    // Logging here keeps a failed JSON build or publish from skipping the
                    // heartbeat, health-check and status steps that follow.
                    PmsMgr.Logger.Exception(ex);
                }
            }

            if (_compasGlobals.MyLicense.HasOption(LicInfo.Syneno))
            {
                // Counted in passes like the JSON interval; both clients get the heartbeat.
                if (EntMqttCompasHearbeatInterval.Value != 0 && (_counter % EntMqttCompasHearbeatInterval.Value) == 0)
                {
                    _compasGlobals.CompasMqtt.PublishLegacyCompasHeartBeatIfConnected();
                    _compasGlobals.CompasMqtt2.PublishLegacyCompasHeartBeatIfConnected();
                }

                // Time-based, so the check passes once the helper reports that value × 1000 ms
                // have elapsed or that it has not started; the XML health check goes only to the
                // first MQTT client.
                if (EntMqttCompasHealthCheck.Value != 0 &&
                    tickCompasHealthCheck.IsElapsedOrNotStarted(EntMqttCompasHealthCheck.Value * 1000))
                {
                    using (var ms = GetHealthCheckMessageXml())
                    {
                        _compasGlobals.CompasMqtt.PublishInCLusterIfConnected("compas/healthCheck",
                            ms.ToArray());
                    }
                }
            }

            // Reached only when the pass got this far, so an earlier uncaught exception leaves the
            // previous status in place.
            EntBoxStatus.Value = EBoxStatus.OK;
            _counter++;
        }

        #endregion
    }

}
