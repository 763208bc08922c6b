/*
 * Defines a CANopen extension node whose object-dictionary entries are created once in the
 * constructor. BindWithSensorsAndActuators then publishes them to an equipment: measurements
 * become data elements and the two shunt ratings become config elements. The ratings live only in
 * _shuntRatingAt60mV. The config setter writes them, the config getter formats them, and
 * RefreshSlow hands each one, with its matching maximum-current entry, to the base class's
 * CheckAndUpdateIfNecessary. Binding reads the entry fields, so it has to follow construction. The
 * rating array, the shunt arrays and every loop over them assume exactly two shunts.
 */
using System.Runtime.CompilerServices;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;
using System.Xml.Serialization;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;
using ZalmeMex.Entry;

namespace ZalmeMex.CanOpen.Nodes
{
    using CStr = ZalmeMex.Strings.CStr;
    public class NodeExtensionAdio13 : CanOpenNode
    {
        public OdEntFloat OdVoltage;
        public OdEntFloat[] OdShunt;

        public OdEntFloat[] CoConfConfShuntCurrentMax;
        public OdEntUInt OdWindDirection;
        public OdEntFloat OdWindSpeed;
        public OdEntUInt OdWindStatus;
        public OdEntUInt OdOutputPower;
        public OdEntUInt OdGlobalMpptSetPoint;
        /// <summary>
        /// Twenty entries are registered at 0x6402 and bound in AddToDataTable as volt elements
        /// that are disabled by default.
        /// </summary>
        public OdEntFloat[] CoMpptValues;
        /// <summary>
        /// Holds one rating per shunt, indexed like OdShunt, and both start at 100. readonly fixes
        /// only the array reference, so the config setter still overwrites the elements in place
        /// through ref.
        /// </summary>
        private readonly float[] _shuntRatingAt60mV = { 100, 100 };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            // Type test used to pick this class: it returns true when the base class's software
            // check matches PellaNors.Adio13.
            return anode.IsMatchingSoftwareOfProduct(PellaNors.Adio13);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeExtensionAdio13(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic) :
            base(compasMonitoringGlobals, localCANOpen, dic)
        {
            // These sizes must stay in step with the loops below: OdShunt and
            // CoConfConfShuntCurrentMax share one loop bound, and CoMpptValues needs 20 slots for
            // its 20-iteration loop.
            OdShunt = new OdEntFloat[2];
            CoConfConfShuntCurrentMax = new OdEntFloat[2];
            CoMpptValues = new OdEntFloat[20];
            NodeFullyCreated = true;
            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            // Shunt i is registered at 0x6401 subindex 1 + i and its maximum at 0x2020 subindex 1
            // + i, so i = 0 gives subindex 1 and i = 1 gives 2. Subindex 3 of 0x6401 then goes to
            // the voltage.
            for (var i = 0; i < OdShunt.Length; i++)
            {
                OdShunt[i] = new OdEntFloat(this, "C" + i + 1, 0x6401, (byte)(1 + i), 2, 800, SomeDelegates.FloatFromSint16DivBy10);
                CoConfConfShuntCurrentMax[i] = new OdEntFloat(this, "C" + i + 1 + "Max", 0x2020, (byte)(1 + i), 2, 20 * 1000, SomeDelegates.FloatFromSint16DivBy10);
            }
            OdVoltage = new OdEntFloat(this, "V1", 0x6401, 3, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            OdWindDirection = new OdEntUInt(this, "WindDirection", 0x6401, 4, 2, 5 * 1000, SomeDelegates.OdUIntDelegateNothing);
            OdWindSpeed = new OdEntFloat(this, "WindSpeed", 0x6401, 5, 2, 2 * 1000, SomeDelegates.FloatDivideBy100FromUint16);
            OdWindStatus = new OdEntUInt(this, "WindSensorStatus", 0x6401, 6, 1, 2 * 1000, SomeDelegates.OdUIntDelegateNothing);
            OdOutputPower = new OdEntUInt(this, "OutputPower", 0x6401, 7, 2, 5 * 1000, SomeDelegates.OdUIntDelegateNothing);
            new OdEntUInt(this, "SystPerfFactor", 0x6401, 22, 1, 5 * 1000, SomeDelegates.OdUIntDelegateNothing);
            OdGlobalMpptSetPoint = new OdEntUInt(this, "GlobalMpptSetPoint", 0x6401, 23, 2, 5 * 1000, SomeDelegates.OdUIntDelegateNothing);
            new OdEntUInt(this, "WindTurbineRotSpeed", 0x6401, 31, 2, 5 * 1000, SomeDelegates.OdUIntDelegateNothing);
            // The subindex is 2 + i, so MpptVal0 sits at 0x6402 subindex 2 and MpptVal19 at
            // subindex 21.
            for (var i = 0; i < 20; i++)
            {
                CoMpptValues[i] = new OdEntFloat(this, "MpptVal" + i, 0x6402, (byte)(2 + i), 2, 60 * 60 * 1000, SomeDelegates.FloatFromSint16DivBy10);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
        {
            // Pairs each local rating with the maximum-current entry of the same index. Both
            // arrays have two elements, so i never runs past either one.
            for (var i = 0; i < _shuntRatingAt60mV.Length; i++)
            {
                CheckAndUpdateIfNecessary(_shuntRatingAt60mV[i], CoConfConfShuntCurrentMax[i]);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BindWithSensorsAndActuators(Equipments.SensorsAndActuators equipment)
        {
            // Adds the standard description table first, then the measurement elements, then the
            // configuration elements, all on the same equipment.
            AddMitraStandardDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToConfigTable(equipment);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToDataTable(Equipment bindedEqu)
        {
            // Element ids used in this method: 11 for output power, 71 and 72 for the shunts, 91
            // for the voltage, 201 to 203 for the wind data, 0x12D (301) for the global set point
            // and 0x136 + i (310 to 329) for the MPPT values. None of these overlap the 41 and 42
            // used by AddToConfigTable.
            new ElementData(bindedEqu,
                                 11,
                                 CStr.Sensact.HybridPower,
                                 CStr.Sensact.Hybrid,
                                 null,
                                 SomeEnum.Unit.Watt,
                                 OdOutputPower,
                                 RecordMode.EnabledByDefault,
                                 "The Output Power"
                );
            // The uint counter keeps 71 + i and 1 + i unsigned. Labels are one-based, so i = 0
            // gives id 71, label shunt 1 and the description "Shunt Measurement 1".
            for (uint i = 0; i < OdShunt.Length; i++)
            {
                var strLocal = StrPtrWithParams.New(CStr.Sensact.ShuntX, 1 + i);
                new ElementData(bindedEqu,
                                71 + i,
                                strLocal,
                                CStr.Sensact.CurrentSensors,
                                strLocal,
                                SomeEnum.Unit.Ampere, OdShunt[i],
                                RecordMode.EnabledByDefault,
                                string.Format("Shunt Measurement {0}", i + 1)
                    );
            }
            var strLocal5 = StrPtrWithParams.New(CStr.Sensact.VoltageX, 1);
            new ElementData(bindedEqu,
                            91,
                            strLocal5,
                            CStr.Sensact.VoltageSensors,
                            strLocal5,
                            SomeEnum.Unit.Volt,
                            OdVoltage,
                            RecordMode.EnabledByDefault,
                            "Voltage Measurement " + (1)
                );
            new ElementData(bindedEqu,
                            201,
                            CStr.Sensact.WindDirection,
                            CStr.Sensact.WindSensor,
                            null,
                            SomeEnum.Unit.Degree,
                            OdWindDirection,
                            RecordMode.EnabledByDefault,
                            "The wind direction"
                );
            new ElementData(bindedEqu,
                            202,
                            CStr.Sensact.WindSpeed,
                            CStr.Sensact.WindSensor,
                            null,
                            Unit.MeterPerSecond,
                            OdWindSpeed, RecordMode.EnabledByDefault, "The wind speed");
            // The status element is the only wind element whose recording starts disabled.
            new ElementData(bindedEqu,
                            203,
                            CStr.Sensact.WindSensorStatus,
                            CStr.Sensact.WindSensor,
                            null,
                            SomeEnum.Unit.NoneNumber,
                            OdWindStatus,
                            RecordMode.DisabledByDefault,
                            "The wind sensor status"
                );
            new ElementData(bindedEqu, 0x12D,
                            CStr.Sensact.MpptGlobalSetPoint,
                            CStr.Sensact.Hybrid,
                            null, SomeEnum.Unit.Watt,
                            OdGlobalMpptSetPoint,
                            RecordMode.EnabledByDefault, "");
            // i = 0 gives id 0x136 (310) and label 1; i = 19 gives id 0x149 (329) and label 20.
            for (uint i = 0; i < CoMpptValues.Length; i++)
            {
                new ElementData(bindedEqu,
                                0x136 + i,
                                StrPtrWithParams.New(CStr.Sensact.MttpValueX, 1 + i),
                                CStr.Sensact.Hybrid,
                                null,
                                SomeEnum.Unit.Volt,
                                CoMpptValues[i],
                                RecordMode.DisabledByDefault,
                                string.Empty
                    );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SomeEnum.SetValueCode TrySet(bool value)
        {
            // Converts the parse-and-write result into a set code: true becomes Ok and false
            // becomes BadArgument.
            return value ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToConfigTable(Equipment bindedEqu)
        {
            // Config ids are 41 + i, so shunt 1 gets 41 and shunt 2 gets 42.
            for (var i = 0; i < _shuntRatingAt60mV.Length; i++)
            {
                // A for loop shares one counter across iterations. Without this copy, both lambdas
                // would read i after the loop had ended, when it equals 2, and would index past
                // the two-element array.
                var locali = i;
                new ElementConfig(bindedEqu,
                                  (uint)(41 + locali),
                    StrPtrWithParams.New(CStr.DcSyst.ShuntXRatingAt60mV, 1 + locali),
                    CStr.Sensact.CurrentSensors,
                    null,
                    SomeEnum.Unit.Ampere,
                    () => _shuntRatingAt60mV[locali].ToString(CompasStaticVars.TheNumberFormat),
                    value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _shuntRatingAt60mV[locali], 0f, 100000f)),
                    string.Format("The rating of the shunt {0} at 60mV.", locali + 1),
                    "");
            }
        }
    }
}
