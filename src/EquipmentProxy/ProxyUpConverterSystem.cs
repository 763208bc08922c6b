using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Monitoring;

// ReSharper disable SimplifyConditionalTernaryExpression
namespace ZalmeMex.EquipmentProxy
{
    public class ProxyUpConverterSystem : ProxyEquipment
    {
        private readonly UpConverterSystem _myUpConverterSystem;

        /// <summary>
        /// The kind of shelf of the system: Default unless set (no setting of this version sets it).
        /// </summary>
        public UpConvShelfType ShelfType = UpConvShelfType.Default;

        public NodeCentral MyCoNodeCentralMaster;
        public NodeCentral MyCoNodeCentralSlave1;
        public NodeCentral MyCoNodeCentralSlave2;
        public NodeCentral MyCoNodeCentralSlave3;

        private readonly byte[] _monitoSlots = new byte[4];

        public uint[,] RackSiteRelation = new uint[17, 4];

        public uint NumberOfUpConverterOk;
        public uint NumberOfUpConverterFailure;
        public uint NumberOfSlotWithFailure;
        public uint NumberOfSlotWithConfigurationProblem;
        public uint NumberOfMonitoring;

        private int _compasSlot = -1;

        private ExpressionEval _evalRelayUrgentEnergized;
        private ExpressionEval _evalRelayNonUrgentEnergized;

        private float _inputVoltage;
        private float _temperature;

        private readonly byte[] _slotStatus = new byte[17];

        public List<uint> ListOfMonitoredSiteId = new List<uint>();
        public List<uint> ListOfPoweredSiteId = new List<uint>();
        public List<uint> ListOfPoweredSiteIdWithPossibleFeedProblem = new List<uint>();

        private uint _relaysOverride;

        public ProxyUpConverterSystem(UpConverterSystem upSyst)
            : base(upSyst)
        {
            _myUpConverterSystem = upSyst;
            upSyst.ProxyTyped = this;
            upSyst.AutoRemoveIfAbsent = true;
            _evalRelayUrgentEnergized = new ExpressionEval("", CompasMonitoringGlobals);
            _evalRelayNonUrgentEnergized = new ExpressionEval("", CompasMonitoringGlobals);
        }

        public override void InitTableDescription()
        {
            TableDescription.Clear();
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2);

            if (MyCoNodeCentralMaster != null)
            {
                new ElementDescription(BindedEqu, 11, "Product Name", "Monitoring", "", () => MyCoNodeCentralMaster.ProductName, null, "The product name of the DC system monitoring", SomeEnum.LicOptions.Basic);
                new ElementDescription(BindedEqu, 12, "Hardware Reference", "Monitoring", "", () => MyCoNodeCentralMaster.HwInfo, null, "The hardware reference of the DC system monitoring", SomeEnum.LicOptions.Basic);
                new ElementDescription(BindedEqu, 14, "Software Reference", "Monitoring", "", () => MyCoNodeCentralMaster.SwInfo, null, "The serial number of the DC system monitoring", SomeEnum.LicOptions.Asset);
                new ElementDescription(BindedEqu, 16, "Serial Number", "Monitoring", "", () => MyCoNodeCentralMaster.SerialNumber, null, "The serial number of the DC system monitoring", SomeEnum.LicOptions.Asset);
                new ElementDescription(BindedEqu, 17, "Manufacturing ID", "Monitoring", "", () => MyCoNodeCentralMaster.MfgID, null, "The batch id of the DC system monitoring", SomeEnum.LicOptions.Asset);
                new ElementDescription(BindedEqu, 18, "Manufacturing Date", "Monitoring", "", () => MyCoNodeCentralMaster.MfgDate, null, "The production date of the DC system monitoring", SomeEnum.LicOptions.Asset);
            }
        }

        public override void InitTableAlarm()
        {
            new ElementAlarm(BindedEqu, 1, "One Up Converter Failure", "Converters", SomeEnum.SeverityType.Minor, 0, () => NumberOfUpConverterFailure == 1, "One Up converter is defect or not connected to a down converter (and enabled)");
            new ElementAlarm(BindedEqu, 2, "More Than One Up Converter Failure", "Converters", SomeEnum.SeverityType.Major, 0, () => NumberOfUpConverterFailure > 1, "More than one Up converter is defect or not connected to a down converter (and enabled)");

            new ElementAlarm(BindedEqu, 3, "More Than One Up Converter Card Failure", "Converters", SomeEnum.SeverityType.Major, 0, () => NumberOfSlotWithFailure > 1, "More than one up converter card is defect or not connected to a down converter (and enabled)");

            new ElementAlarm(BindedEqu, 11, "One FAN Failure", "Converters", SomeEnum.SeverityType.Minor, 0, () => _slotStatus[16] == 2, "One FAN has a problem");
            new ElementAlarm(BindedEqu, 12, "More Than One FAN Failure", "Converters", SomeEnum.SeverityType.Major, 0, () => _slotStatus[16] > 2 || _slotStatus[16] == 0, "More Than One FAN has a problem");

            new ElementAlarm(BindedEqu, 14, "Configuration Problem", "Configuration", SomeEnum.SeverityType.Minor, 0, () => NumberOfSlotWithConfigurationProblem != 0, "There is a configuration problem. A card is configuted but not available");

            for (uint j = 0; j <= 16; j++)
            {
                var slot = j;
                var ae = new ElementAlarm(BindedEqu, 20 + slot, "Slot " + slot + " Alarm", SomeEnum.SeverityType.Minor, 0, () => SlotIsInAlarm(slot), "Slot " + slot + " is in alarm", 15, 15);
                ae.Group = "Slots";
            }
        }

        public bool SlotIsInAlarm(uint i)
        {
            if (i > 16)
                return false;
            return (_slotStatus[i] > 1 && _slotStatus[i] < 6);
        }

        public override void InitTableData()
        {
            new ElementData(BindedEqu, 1, "Input Voltage", "Rack", "", SomeEnum.Unit.Volt, () => _inputVoltage.ToString("F1", CompasStaticVars.TheCultureInfo), () => _inputVoltage, true);
            new ElementData(BindedEqu, 2, "Temperature", "Rack", "", SomeEnum.Unit.DegreeCelcius, () => _temperature.ToString(CompasStaticVars.TheCultureInfo), () => _temperature, true);

            new ElementData(BindedEqu, 12, "Number Of Up Converter NOK", "Up Converters", "", SomeEnum.Unit.None, () => NumberOfUpConverterFailure.ToString(CompasStaticVars.TheCultureInfo), () => 0);
            new ElementData(BindedEqu, 13, "Number Of Up Converter Card NOK", "Up Converters", "", SomeEnum.Unit.None, () => NumberOfSlotWithFailure.ToString(CompasStaticVars.TheCultureInfo), () => 0);

            new ElementData(BindedEqu, 20, "Status Slot 0", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(0), () => 0);
            new ElementData(BindedEqu, 21, "Status Slot 1", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(1), () => 0);
            new ElementData(BindedEqu, 22, "Status Slot 2", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(2), () => 0);
            new ElementData(BindedEqu, 23, "Status Slot 3", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(3), () => 0);
            new ElementData(BindedEqu, 24, "Status Slot 4", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(4), () => 0);
            new ElementData(BindedEqu, 25, "Status Slot 5", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(5), () => 0);
            new ElementData(BindedEqu, 26, "Status Slot 6", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(6), () => 0);
            new ElementData(BindedEqu, 27, "Status Slot 7", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(7), () => 0);
            new ElementData(BindedEqu, 28, "Status Slot 8", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(8), () => 0);
            new ElementData(BindedEqu, 29, "Status Slot 9", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(9), () => 0);
            new ElementData(BindedEqu, 30, "Status Slot 10", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(10), () => 0);
            new ElementData(BindedEqu, 31, "Status Slot 11", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(11), () => 0);
            new ElementData(BindedEqu, 32, "Status Slot 12", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(12), () => 0);
            new ElementData(BindedEqu, 33, "Status Slot 13", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(13), () => 0);
            new ElementData(BindedEqu, 34, "Status Slot 14", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(14), () => 0);
            new ElementData(BindedEqu, 35, "Status Slot 15", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(15), () => 0);
            new ElementData(BindedEqu, 36, "Status Slot 16", "Slots Status", "", SomeEnum.Unit.None, () => GetSlotInfo(16), () => 0);

            new ElementData(BindedEqu, 51, "Powered Site Ids", "Monitoring", "", SomeEnum.Unit.None, () =>
                {
                    string res = "";
                    for (int i = 0; i < ListOfPoweredSiteId.Count; i++)
                    {
                        res += ListOfPoweredSiteId[i];
                        if (i < (ListOfPoweredSiteId.Count - 1))
                        {
                            res += ",";
                        }
                    }
                    return res;
                }, () => 0, false);

            new ElementData(BindedEqu, 52, "Monitored Site Ids", "Monitoring", "", SomeEnum.Unit.None, () =>
                {
                    string res = "";
                    for (int i = 0; i < ListOfMonitoredSiteId.Count; i++)
                    {
                        res += ListOfMonitoredSiteId[i];
                        if (i < (ListOfMonitoredSiteId.Count - 1))
                        {
                            res += ",";
                        }
                    }
                    return res;
                }, () => 0, false);

            new ElementData(BindedEqu, 53, "Powered Site Ids with Possible Line Feed Problem", "Monitoring", "", SomeEnum.Unit.None, () =>
            {
                string res = "";
                for (int i = 0; i < ListOfPoweredSiteIdWithPossibleFeedProblem.Count; i++)
                {
                    res += ListOfPoweredSiteIdWithPossibleFeedProblem[i];
                    if (i < (ListOfPoweredSiteIdWithPossibleFeedProblem.Count - 1))
                    {
                        res += ",";
                    }
                }
                return res;
            }, () => 0, false);
        }

        private string RackSiteRelationGetString(int slot)
        {
            if (_compasSlot == slot) return "COMPAS";

            return RackSiteRelation[slot, 0].ToString(CompasStaticVars.TheCultureInfo) + ","
                   + RackSiteRelation[slot, 1].ToString(CompasStaticVars.TheCultureInfo) + ","
                   + RackSiteRelation[slot, 2].ToString(CompasStaticVars.TheCultureInfo) + ","
                   + RackSiteRelation[slot, 3].ToString(CompasStaticVars.TheCultureInfo);
        }

        public bool RackSiteRelationSetString(int slot, string astring)
        {
            if (astring == "COMPAS")
            {
                _compasSlot = slot;
                RackSiteRelation[slot, 0] = 0;
                RackSiteRelation[slot, 1] = 0;
                RackSiteRelation[slot, 2] = 0;
                RackSiteRelation[slot, 3] = 0;
                return true;
            }
            else
            {
                var strs = astring.Split(',');
                if (strs.Length == 4)
                {
                    var vals = new uint[4];
                    for (int i = 0; i < 4; i++)
                    {
                        uint uintvalue = 0;
                        if (SomeFunctions.TryParseAndWriteUInt(strs[i], ref uintvalue, 0, 1000))
                        {
                            vals[i] = uintvalue;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    lock (RackSiteRelation)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            RackSiteRelation[slot, i] = vals[i];
                        }
                    }
                    _myUpConverterSystem.MyParentConverterSystem.ProxyRfs.RefreshRemoteSitesDico();
                    if (_compasSlot == slot)
                        _compasSlot = -1;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public override void InitTableConfig()
        {
            new ElementConfig(BindedEqu, 20, "Slot 0", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(0), (string value) => RackSiteRelationSetString(0, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 21, "Slot 1", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(1), (string value) => RackSiteRelationSetString(1, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 22, "Slot 2", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(2), (string value) => RackSiteRelationSetString(2, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 23, "Slot 3", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(3), (string value) => RackSiteRelationSetString(3, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 24, "Slot 4", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(4), (string value) => RackSiteRelationSetString(4, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 25, "Slot 5", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(5), (string value) => RackSiteRelationSetString(5, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 26, "Slot 6", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(6), (string value) => RackSiteRelationSetString(6, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 27, "Slot 7", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(7), (string value) => RackSiteRelationSetString(7, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 28, "Slot 8", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(8), (string value) => RackSiteRelationSetString(8, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 29, "Slot 9", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(9), (string value) => RackSiteRelationSetString(9, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 30, "Slot 10", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(10), (string value) => RackSiteRelationSetString(10, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 31, "Slot 11", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(11), (string value) => RackSiteRelationSetString(11, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 32, "Slot 12", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(12), (string value) => RackSiteRelationSetString(12, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 33, "Slot 13", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(13), (string value) => RackSiteRelationSetString(13, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 34, "Slot 14", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(14), (string value) => RackSiteRelationSetString(14, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 35, "Slot 15", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(15), (string value) => RackSiteRelationSetString(15, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);
            new ElementConfig(BindedEqu, 36, "Slot 16", "Config Site", "", SomeEnum.Unit.None, () => RackSiteRelationGetString(16), (string value) => RackSiteRelationSetString(16, value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument);

            new ElementConfig(BindedEqu, 51, "Urgent Relay Energized Boolean Condition", "Relays", "", SomeEnum.Unit.None, () => _evalRelayUrgentEnergized.Expression, value => PrepareExpressionEval(ref _evalRelayUrgentEnergized, value));
            new ElementConfig(BindedEqu, 52, "Non Urgent Relay Energized Boolean Condition", "Relays", "", SomeEnum.Unit.None, () => _evalRelayNonUrgentEnergized.Expression, value => PrepareExpressionEval(ref _evalRelayNonUrgentEnergized, value));
        }

        public override void InitTableControl()
        {
            _myUpConverterSystem.AddStandardEquipmentControl();
        }

        public void RefreshListOfMonitoredSiteId()
        {
            lock (ListOfMonitoredSiteId)
            {
                ListOfMonitoredSiteId = new List<uint>();
                for (int i = 0; i < _slotStatus.Length; i++)
                {
                    if (_slotStatus[i] == 6)
                    {
                        if (RackSiteRelation[i, 0] != 0)
                        {
                            ListOfMonitoredSiteId.Add(RackSiteRelation[i, 0]);
                        }
                        if (RackSiteRelation[i, 1] != 0)
                        {
                            ListOfMonitoredSiteId.Add(RackSiteRelation[i, 1]);
                        }
                        if (RackSiteRelation[i, 2] != 0)
                        {
                            ListOfMonitoredSiteId.Add(RackSiteRelation[i, 2]);
                        }
                        if (RackSiteRelation[i, 3] != 0)
                        {
                            ListOfMonitoredSiteId.Add(RackSiteRelation[i, 3]);
                        }
                    }
                }
                ListOfMonitoredSiteId.Sort();
            }
        }

        public void RefreshListOfPoweredSiteId()
        {
            lock (ListOfPoweredSiteId)
            {
                ListOfPoweredSiteId = new List<uint>();
                for (int i = 0; i < _slotStatus.Length; i++)
                {
                    if ((_slotStatus[i] != 6) && (_slotStatus[i] != 0))
                    {
                        if (RackSiteRelation[i, 0] != 0 && (!ListOfPoweredSiteId.Contains(RackSiteRelation[i, 0])))
                        {
                            ListOfPoweredSiteId.Add(RackSiteRelation[i, 0]);
                        }
                        if (RackSiteRelation[i, 1] != 0 && (!ListOfPoweredSiteId.Contains(RackSiteRelation[i, 1])))
                        {
                            ListOfPoweredSiteId.Add(RackSiteRelation[i, 1]);
                        }
                        if (RackSiteRelation[i, 2] != 0 && (!ListOfPoweredSiteId.Contains(RackSiteRelation[i, 2])))
                        {
                            ListOfPoweredSiteId.Add(RackSiteRelation[i, 2]);
                        }
                        if (RackSiteRelation[i, 3] != 0 && (!ListOfPoweredSiteId.Contains(RackSiteRelation[i, 3])))
                        {
                            ListOfPoweredSiteId.Add(RackSiteRelation[i, 3]);
                        }
                    }
                }
                ListOfPoweredSiteId.Sort();
            }
        }

        public uint GetNumberOfPowerLineConnectedToSiteID(uint anid)
        {
            uint res = 0;
            for (int i = 0; i < 17; i++)
            {
                if (_slotStatus[i] != 6)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (RackSiteRelation[i, j] == anid)
                            res++;
                    }
                }
            }
            return res;
        }

        public bool LinkWithCentralNodeIfMatch(NodeCentral node)
        {
            uint macNumber = (uint)_myUpConverterSystem.MyParentConverterSystem.ProxyRfs._theconfig.NumberOfCem03ByShelf.Obj;
            uint firstNodeId = 100 - (_myUpConverterSystem.Id * macNumber - macNumber);
            if (node.MyNodeId == firstNodeId)
            {
                MyCoNodeCentralMaster = node;
                node.EquipmentSimpleLink = _myUpConverterSystem;
                _myUpConverterSystem.Present = true;
                _myUpConverterSystem.InitTableAll();
                _myUpConverterSystem.MyParentConverterSystem.ProxyRfs.RefreshRemoteSitesDico();
                _myUpConverterSystem.AddEvent(new ElementEvent(_myUpConverterSystem.GetUniqueEventId(), "Remote Rack Detected", SomeEnum.SeverityType.Major));
                return true;
            }
            if (macNumber > 1)
            {
                if (node.MyNodeId == (firstNodeId - 1))
                {
                    MyCoNodeCentralSlave1 = node;
                    node.EquipmentSimpleLink = _myUpConverterSystem;
                    return true;
                }
                if (macNumber > 2)
                {
                    if (node.MyNodeId == (firstNodeId - 2))
                    {
                        MyCoNodeCentralSlave2 = node;
                        node.EquipmentSimpleLink = _myUpConverterSystem;
                        return true;
                    }
                    if (macNumber > 3)
                    {
                        if (node.MyNodeId == (firstNodeId - 3))
                        {
                            MyCoNodeCentralSlave3 = node;
                            node.EquipmentSimpleLink = _myUpConverterSystem;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool ComWithCentralMasterIsOk
        {
            get { return ((MyCoNodeCentralMaster != null) && (MyCoNodeCentralMaster.IsAvailable)); }
        }

        public override void RefreshSlow()
        {
            if (!ComWithCentralMasterIsOk)
            {
                _myUpConverterSystem.Present = false;
                return;
            }

            _myUpConverterSystem.Present = true;
            RefreshListOfPoweredSiteId();
            RefreshListOfMonitoredSiteId();

            if (MyCoNodeCentralMaster != null)
            {
                _inputVoltage = MyCoNodeCentralMaster.COTensionEntree.Value;

                _temperature = MyCoNodeCentralMaster.COTemperature.Value;

                _slotStatus[0] = (byte)MyCoNodeCentralMaster.COAlarmSlot0.Value;
                _slotStatus[1] = (byte)(MyCoNodeCentralMaster.COAlarmSlot1To4.Value);
                _slotStatus[2] = (byte)(MyCoNodeCentralMaster.COAlarmSlot1To4.Value >> 8);
                _slotStatus[3] = (byte)(MyCoNodeCentralMaster.COAlarmSlot1To4.Value >> 16);
                _slotStatus[4] = (byte)(MyCoNodeCentralMaster.COAlarmSlot1To4.Value >> 24);
                _slotStatus[5] = (byte)(MyCoNodeCentralMaster.COAlarmSlot5To8.Value);
                _slotStatus[6] = (byte)(MyCoNodeCentralMaster.COAlarmSlot5To8.Value >> 8);
                _slotStatus[7] = (byte)(MyCoNodeCentralMaster.COAlarmSlot5To8.Value >> 16);
                _slotStatus[8] = (byte)(MyCoNodeCentralMaster.COAlarmSlot5To8.Value >> 24);
                _slotStatus[9] = (byte)(MyCoNodeCentralMaster.COAlarmSlot9To12.Value);
                _slotStatus[10] = (byte)(MyCoNodeCentralMaster.COAlarmSlot9To12.Value >> 8);
                _slotStatus[11] = (byte)(MyCoNodeCentralMaster.COAlarmSlot9To12.Value >> 16);
                _slotStatus[12] = (byte)(MyCoNodeCentralMaster.COAlarmSlot9To12.Value >> 24);
                _slotStatus[13] = (byte)(MyCoNodeCentralMaster.COAlarmSlot13To16.Value);
                _slotStatus[14] = (byte)(MyCoNodeCentralMaster.COAlarmSlot13To16.Value >> 8);
                _slotStatus[15] = (byte)(MyCoNodeCentralMaster.COAlarmSlot13To16.Value >> 16);
                _slotStatus[16] = (byte)(MyCoNodeCentralMaster.COAlarmSlot13To16.Value >> 24);

                uint tmpNbOfUpConverterOk = 0;
                uint tmpNbOfUpConverterFail = 0;
                uint tmpNbOfSlotWith1Ok = 0;
                uint tmpNbOfSlotWithConfProblem = 0;
                uint tmpNbOfMonitoring = 0;
                var tmpListOfPoweredSiteIdWithPossibleFeedProblem = new List<uint>();
                for (int i = 1; i < 16; i++)
                {
                    if ((_slotStatus[i] == 0) && (i > 0) && (i < 16))
                    {
                        if ((RackSiteRelation[i, 0] != 0) || (RackSiteRelation[i, 1] != 0) || (RackSiteRelation[i, 2] != 0) || (RackSiteRelation[i, 3] != 0))
                        {
                            tmpNbOfSlotWithConfProblem++;
                        }
                    }
                    else if (_slotStatus[i] == 1)
                    {
                        tmpNbOfUpConverterOk = tmpNbOfUpConverterOk + 4;
                    }
                    else if (_slotStatus[i] == 2)
                    {
                        tmpNbOfUpConverterOk = tmpNbOfUpConverterOk + 3;
                        tmpNbOfUpConverterFail = tmpNbOfUpConverterFail + 1;
                        tmpNbOfSlotWith1Ok = tmpNbOfSlotWith1Ok + 1;
                    }
                    else if (_slotStatus[i] == 3)
                    {
                        tmpNbOfUpConverterOk = tmpNbOfUpConverterOk + 2;
                        tmpNbOfUpConverterFail = tmpNbOfUpConverterFail + 2;
                        tmpNbOfSlotWith1Ok = tmpNbOfSlotWith1Ok + 1;
                    }
                    else if (_slotStatus[i] == 4)
                    {
                        tmpNbOfUpConverterOk = tmpNbOfUpConverterOk + 1;
                        tmpNbOfUpConverterFail = tmpNbOfUpConverterFail + 3;
                        tmpNbOfSlotWith1Ok = tmpNbOfSlotWith1Ok + 1;
                    }
                    else if (_slotStatus[i] == 5)
                    {
                        tmpNbOfUpConverterFail = tmpNbOfUpConverterFail + 4;
                        tmpNbOfSlotWith1Ok = tmpNbOfSlotWith1Ok + 1;
                    }
                    else if (_slotStatus[i] == 6)
                    {
                        tmpNbOfMonitoring++;
                        UpdateRemoteSiteInfos(i, tmpNbOfMonitoring);
                    }

                    if ((_slotStatus[i] > 1) && (_slotStatus[i] < 6))
                    {
                        for (int j = 0; j < 4; j++)
                            if (RackSiteRelation[i, j] != 0 && (!tmpListOfPoweredSiteIdWithPossibleFeedProblem.Contains(RackSiteRelation[i, j])))
                                tmpListOfPoweredSiteIdWithPossibleFeedProblem.Add(RackSiteRelation[i, j]);
                    }

                }
                NumberOfUpConverterFailure = tmpNbOfUpConverterFail;
                NumberOfUpConverterOk = tmpNbOfUpConverterOk;
                NumberOfSlotWithFailure = tmpNbOfSlotWith1Ok;
                NumberOfSlotWithConfigurationProblem = tmpNbOfSlotWithConfProblem;
                NumberOfMonitoring = tmpNbOfMonitoring;
                ListOfPoweredSiteIdWithPossibleFeedProblem = tmpListOfPoweredSiteIdWithPossibleFeedProblem;

                uint nbm = 0;
                for (byte i = 0; i < _slotStatus.Length; i++)
                {
                    if ((_slotStatus[i] == 6) && (nbm < 4))
                    {
                        _monitoSlots[nbm] = i;
                        nbm++;
                    }
                }

                _relaysOverride = 0;
                if (_evalRelayUrgentEnergized.Expression != "" && _evalRelayNonUrgentEnergized.Expression != "")
                {
                    if (_myUpConverterSystem.GetBoolFromEval(ref _evalRelayUrgentEnergized))
                    {
                        _relaysOverride += 0x02;
                    }
                    if (_myUpConverterSystem.GetBoolFromEval(ref _evalRelayNonUrgentEnergized))
                    {
                        _relaysOverride += 0x01;
                    }
                    _relaysOverride += 0x80;
                }
#if !WithoutBoardCommunication
                CanOpenNode.CheckAndUpdateIfNecessary(_relaysOverride, MyCoNodeCentralMaster.COOverrideRelays);
#endif
            }

        }

        public bool UpdateRemoteSiteInfos(int slotId, uint monitoId)
        {
            NodeCentral theBoard=null;
            if (monitoId == 1)
            {
                theBoard = MyCoNodeCentralMaster;
            }
            if (monitoId == 2)
            {
                theBoard = MyCoNodeCentralSlave1;
            }
            else if(monitoId==3)
            {
                theBoard = MyCoNodeCentralSlave2;
            }
            else if (monitoId == 4)
            {
                theBoard = MyCoNodeCentralSlave3;
            }
            if (theBoard == null)
            {
                return false;
            }
            uint newMask = 0;
            for (int j = 0; j < 4; j++)
            {
                if (RackSiteRelation[slotId, j] != 0)
                {
                    newMask += (uint)(1 << j);
                }
            }
#if !WithoutBoardCommunication
            CanOpenNode.CheckAndUpdateIfNecessary(newMask, theBoard.COSettings);
#endif
            for (int j = 0; j < 4; j++)
            {
                var siteId = RackSiteRelation[slotId, j];
                if (siteId != 0 && _myUpConverterSystem.MyParentConverterSystem.DicoRemoteSite.ContainsKey(siteId))
                {
                    var rs = _myUpConverterSystem.MyParentConverterSystem.DicoRemoteSite[siteId];
                    uint tmpAmp = 0;
                    uint tmpDes = 0;
                    uint tmpVout = 0;
                    if (j == 0)
                    {
                        rs.ProxyRS.RemoteType = theBoard.COTypeRemote1.Value;
                        tmpAmp = theBoard.COTensionEntreeRemote1.CoEntValue;
                        tmpDes = theBoard.COTensionDeDesequilibre1.CoEntValue;
                        tmpVout = theBoard.COTensionSortieRemote1.CoEntValue;
                        rs.ProxyRS.Temperature = theBoard.COTemperatureRemote1.Value;
                        rs.ProxyRS.AlarmVector = theBoard.COAlarmeRemote1.Value;
                    }
                    else if (j == 1)
                    {
                        rs.ProxyRS.RemoteType = theBoard.COTypeRemote2.Value;
                        tmpAmp = theBoard.COTensionEntreeRemote2.CoEntValue;
                        tmpDes = theBoard.COTensionDeDesequilibre2.CoEntValue;
                        tmpVout = theBoard.COTensionSortieRemote2.CoEntValue;
                        rs.ProxyRS.Temperature = theBoard.COTemperatureRemote2.Value;
                        rs.ProxyRS.AlarmVector = theBoard.COAlarmeRemote2.Value;
                    }
                    else if (j == 2)
                    {
                        rs.ProxyRS.RemoteType = theBoard.COTypeRemote3.Value;
                        tmpAmp = theBoard.COTensionEntreeRemote3.CoEntValue;
                        tmpDes = theBoard.COTensionDeDesequilibre3.CoEntValue;
                        tmpVout = theBoard.COTensionSortieRemote3.CoEntValue;
                        rs.ProxyRS.Temperature = theBoard.COTemperatureRemote3.Value;
                        rs.ProxyRS.AlarmVector = theBoard.COAlarmeRemote3.Value;
                    }
                    else
                    {
                        rs.ProxyRS.RemoteType = theBoard.COTypeRemote4.Value;
                        tmpAmp = theBoard.COTensionEntreeRemote4.CoEntValue;
                        tmpDes = theBoard.COTensionDeDesequilibre4.CoEntValue;
                        tmpVout = theBoard.COTensionSortieRemote4.CoEntValue;
                        rs.ProxyRS.Temperature = theBoard.COTemperatureRemote4.Value;
                        rs.ProxyRS.AlarmVector = theBoard.COAlarmeRemote4.Value;
                    }

                    rs.ProxyRS.InputVoltage = SomeFunctions.ConvertUint16ToInt(((tmpAmp >> 8) + ((tmpAmp & 0xFF) << 8)));
                    rs.ProxyRS.InputCommonModeVoltage = SomeFunctions.ConvertUint16ToInt(((tmpDes >> 8) + ((tmpDes & 0xFF) << 8)));
                    rs.ProxyRS.OutputVoltage = ((float)((tmpVout >> 8) + ((tmpVout & 0xFF) << 8)) / 10);
                }
            }
            return true;
        }




        public string GetSlotInfo(int id)
        {
            if ((id >= 0) && (id < 17))
            {
                uint status = _slotStatus[id];
                string res = "";
                if (_compasSlot == id)
                    return ("COMPAS");
                if (id == 0)
                {
                    switch (status)
                    {
                        case 0:
                            return ("No Input Management");
                        case 1:
                            return ("Input 1 OK - Input 2 OK");
                        case 2:
                            return ("Input 1 NOK - Input 2 OK");
                        case 3:
                            return ("Input 1 OK - Input 2 NOK");
                        case 4:
                            return ("Input 1 NOK - Input 2 NOK");
                        default:
                            return ("ERROR");
                    }
                }
                if (id == 16)
                {
                    switch (status)
                    {
                        case 0:
                            return ("FAN: missing");
                        case 1:
                            return ("FAN OK");
                        case 2:
                            return ("FAN ERROR: 1 FAN Failure");
                        case 3:
                            return ("FAN ERROR: More than One Failure");
                        case 4:
                            return ("FAN ERROR: More than One Failure");
                        case 5:
                            return ("FAN ERROR: More than One Failure");
                        default:
                            return ("FAN ERROR");
                    }
                }

                switch (status)
                {
                    case 0:
                        {
                            if ((RackSiteRelation[id, 0] == 0) && (RackSiteRelation[id, 1] == 0) && (RackSiteRelation[id, 2] == 0) && (RackSiteRelation[id, 3] == 0))
                                return ("Empty Slot");
                            return ("Empty Slot - Configuration Problem");
                        }
                    case 1:
                        {
                            return ("Up Converter Card OK");
                        }
                    case 2:
                        {
                            return ("Up Converter Card ERROR: 1 Up Failure");
                        }
                    case 3:
                        {
                            return ("Up Converter Card ERROR: 2 Up Failure");
                        }
                    case 4:
                        {
                            return ("Up Converter Card ERROR: 3 Up Failure");
                        }
                    case 5:
                        {
                            return ("Up Converter Card ERROR: 4 Up Failure");
                        }
                    case 6:
                        {
                            if (_monitoSlots[0] == id)
                            {
                                res = "Monitoring 1";
                                res += (MyCoNodeCentralMaster != null) ? " - OK" : " - ERROR: CAN Failure";
                                return (res);
                            }
                            if (_monitoSlots[1] == id)
                            {
                                res = "Monitoring 2";
                                res += (MyCoNodeCentralSlave1 != null) ? " - OK" : " - ERROR: CAN Failure";
                                return (res);
                            }
                            if (_monitoSlots[2] == id)
                            {
                                res = "Monitoring 3";
                                res += (MyCoNodeCentralSlave2 != null) ? " - OK" : " - ERROR: CAN Failure";
                                return (res);
                            }
                            if (_monitoSlots[3] == id)
                            {
                                res = "Monitoring 4";
                                res += (MyCoNodeCentralSlave3 != null) ? " - OK" : " - ERROR: CAN Failure";
                                return (res);
                            }
                            return ("Monitoring  - ERROR: Too Many");
                        }
                    default:
                        {
                            return ("ERROR");
                        }
                }
            }
            return ("ERROR");
        }

    }
}
