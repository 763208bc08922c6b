/*
 * Builds the per-MCU element tables for a DC system rectifier proxy, and keeps a list of rectifier
 * ids marked for automatic switch-off. The three table builders take an MCU number: number 2 maps
 * to the first entry of MyNodesMcuSlave, and each element id is derived from that number. Data and
 * description elements read the slave node through closures, so they report its live state rather
 * than a snapshot. A config item for declared rectifier CAN node ids is created once on demand.
 * SetOneRectifierOn and SetNoRectifierOff both edit ListAutomaticRectifierOffId: the first removes
 * one random id from the phase with the most present candidates, and the second empties the list.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Strings;
using ZalmeMex.Products;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
    /// This proxy is created by the software depending on process dynamic.
    /// It holds a list of items that the software may en/disable. 
    /// </summary>
    public partial class ProxyDcSystemRectCar : ZalmeMex.EquipmentProxy.ProxyDcSystemRect
    {
        #region MCU
        /// <summary>
        /// For each MCU, adds the Config Table
        /// </summary>
        private void AddMcuSlaveConfigTable(uint numMcu)
        {

            // Accepts only MCU numbers from 2 to MyNodesMcuSlave.Count + 1. Because numMcu is
            // unsigned, numMcu - 2 wraps to a very large value when numMcu is 0 or 1, so the first
            // test already rejects those. The explicit numMcu < 2 test states the same lower
            // bound.
            if ((numMcu - 2) >= MyNodesMcuSlave.Count || numMcu < 2)
                return;
            // Config ids sit 1000 above the data and description ids for the same MCU. For
            // example, numMcu = 2 gives base 1500, so the four dry alarm conditions get ids 1501
            // to 1504 and the LVD/PLD driver-off condition gets 1508. Each item is built with the
            // expression "False" as its starting condition.
            uint numMcuBase = (13 + numMcu) * 100;

            // MCU
            ElementConfig ecc38 = new ElementConfig(BindedEqu, numMcuBase + 1u, StrPtrWithParams.New(CStr.CStrDcSys.DryAlarmXBooleanCondition, 1), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneString, new ExpressionEvalEqu(BindedEqu, "False"), "");
            ElementConfig ecc39 = new ElementConfig(BindedEqu, numMcuBase + 2u, StrPtrWithParams.New(CStr.CStrDcSys.DryAlarmXBooleanCondition, 2), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneString, new ExpressionEvalEqu(BindedEqu, "False"), "");
            ElementConfig ecc40 = new ElementConfig(BindedEqu, numMcuBase + 3u, StrPtrWithParams.New(CStr.CStrDcSys.DryAlarmXBooleanCondition, 3), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneString, new ExpressionEvalEqu(BindedEqu, "False"), "");
            ElementConfig ecc41 = new ElementConfig(BindedEqu, numMcuBase + 4u, StrPtrWithParams.New(CStr.CStrDcSys.DryAlarmXBooleanCondition, 4), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneString, new ExpressionEvalEqu(BindedEqu, "False"), "");
            // Offsets 5 to 7 are skipped, so the driver-off condition sits at base + 8 while the
            // dry alarms keep 1 to 4.
            ElementConfig ecc45 = new ElementConfig(BindedEqu, numMcuBase + 8u, CStr.CStrDcSys.LvdPldDriverOffBooleanCondition, StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneString, new ExpressionEvalEqu(BindedEqu, "False"), "");
        }

        /// <summary>
        /// For each MCU, adds the Data Table
        /// </summary>
        private void AddMcuSlaveDataTable(uint numMcu)
        {
            // Same range check as the config table: only MCU numbers 2 to Count + 1 produce
            // elements.
            if ((numMcu - 2) >= MyNodesMcuSlave.Count || numMcu < 2)
                return;
            // Data ids use base (3 + numMcu) * 100. For numMcu = 2 that is 500, which gives
            // digital inputs 501 to 508, sense voltages 521 to 524, temperatures 531 to 532 and
            // the shunt voltage 541.
            uint numMcuBase = (3 + numMcu) * 100;

            #region ElementData

            // Captured by every delegate below, so each read goes to this slave object at call
            // time. Index numMcu - 2 is in range because of the guard above.
            NodeMcu theSlave = MyNodesMcuSlave[(int)numMcu - 2];

            #region DI
            // Each data element gets two delegates. Both return the input's Active state as "1" or
            // "0". The second one ignores iNew and simply returns the current reading, so a value
            // passed to it does not change the slave. Recording is off by default.
            new ElementData(BindedEqu, numMcuBase + 1u, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 1), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneNumber,
                            delegate
                            {
                                return theSlave.MyDigInputs.Digin1.Active ? "1" : "0";
                            },
                            delegate(object iNew)
                            {
                                return theSlave.MyDigInputs.Digin1.Active ? "1" : "0";
                            },
                            RecordMode.DisabledByDefault, "");

            new ElementData(BindedEqu, numMcuBase + 2u, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 2), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneNumber,
                            delegate
                            {
                                return theSlave.MyDigInputs.Digin2.Active ? "1" : "0";
                            },
                            delegate(object iNew)
                            {
                                return theSlave.MyDigInputs.Digin2.Active ? "1" : "0";
                            },
                            RecordMode.DisabledByDefault, "");
            new ElementData(BindedEqu, numMcuBase + 3u, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 3), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneNumber,
                            delegate
                            {
                                return theSlave.MyDigInputs.Digin3.Active ? "1" : "0";
                            },
                            delegate(object iNew)
                            {
                                return theSlave.MyDigInputs.Digin3.Active ? "1" : "0";
                            },
                            RecordMode.DisabledByDefault, "");
            new ElementData(BindedEqu, numMcuBase + 4u, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 4), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneNumber,
                            delegate
                            {
                                return theSlave.MyDigInputs.Digin4.Active ? "1" : "0";
                            },
                            delegate(object iNew)
                            {
                                return theSlave.MyDigInputs.Digin4.Active ? "1" : "0";
                            },
                            RecordMode.DisabledByDefault, "");
            // Digital inputs 5 to 8 are only added when McuModel is one of the five listed
            // products. For any other model, ids base + 5 to base + 8 stay unused in the data
            // table.
            if (McuModel == CompatibleProducts.Mcu30110M6 || McuModel == CompatibleProducts.Mcu3096 || McuModel == CompatibleProducts.Mcu30125 || McuModel == CompatibleProducts.Mcu0024 || McuModel == CompatibleProducts.Mcu3048M6)
            {
                new ElementData(BindedEqu, numMcuBase + 5u, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 5), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneNumber,
                                delegate
                                {
                                    return theSlave.MyDigInputs.Digin5.Active ? "1" : "0";
                                },
                                delegate(object iNew)
                                {
                                    return theSlave.MyDigInputs.Digin5.Active ? "1" : "0";
                                },
                                RecordMode.DisabledByDefault, "");
                new ElementData(BindedEqu, numMcuBase + 6u, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 6), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneNumber,
                                delegate
                                {
                                    return theSlave.MyDigInputs.Digin6.Active ? "1" : "0";
                                },
                                delegate(object iNew)
                                {
                                    return theSlave.MyDigInputs.Digin6.Active ? "1" : "0";
                                }, RecordMode.DisabledByDefault, "");
                new ElementData(BindedEqu, numMcuBase + 7u, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 7), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneNumber,
                                delegate
                                {
                                    return theSlave.MyDigInputs.Digin7.Active ? "1" : "0";
                                },
                                delegate(object iNew)
                                {
                                    return theSlave.MyDigInputs.Digin7.Active ? "1" : "0";
                                },
                                RecordMode.DisabledByDefault, "");
                new ElementData(BindedEqu, numMcuBase + 8u, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 8), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.NoneNumber,
                                delegate
                                {
                                    return theSlave.MyDigInputs.Digin8.Active ? "1" : "0";
                                },
                                delegate(object iNew)
                                {
                                    return theSlave.MyDigInputs.Digin8.Active ? "1" : "0";
                                },
                                RecordMode.DisabledByDefault, "");
            }
            #endregion
            // Voltages[0] is cast to uint before it is returned, so the element always carries an
            // unsigned integer in volts. Indices 0 to 3 of Voltages map to ids base + 21 to base +
            // 24.
            new ElementData(BindedEqu, numMcuBase + 21u, StrPtrWithParams.New(CStr.CStrDcSys.MCUXVoltageSense, numMcu), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.Volt,
                            delegate
                            {
                                return (uint)theSlave.McuBoardTempAndVoltages.Voltages[0];
                            },
                            delegate(object iNew)
                            {
                                return (uint)theSlave.McuBoardTempAndVoltages.Voltages[0];
                            },
                            RecordMode.DisabledByDefault, "");
            // The label takes both the MCU number and the sense index 1. The next two elements
            // follow the same pattern with indices 2 and 3, reading Voltages[2] and Voltages[3].
            new ElementData(BindedEqu, numMcuBase + 22u, StrPtrWithParams.New(CStr.CStrDcSys.MCUXVoltageSenseX, numMcu, 1u), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.Volt,
                            delegate
                            {
                                return (uint)theSlave.McuBoardTempAndVoltages.Voltages[1];
                            },
                            delegate(object iNew)
                            {
                                return (uint)theSlave.McuBoardTempAndVoltages.Voltages[1];
                            },
                            RecordMode.DisabledByDefault, "");
            new ElementData(BindedEqu, numMcuBase + 23u, StrPtrWithParams.New(CStr.CStrDcSys.MCUXVoltageSenseX, numMcu, 2u), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.Volt,
                            delegate
                            {
                                return (uint)theSlave.McuBoardTempAndVoltages.Voltages[2];
                            },
                            delegate(object iNew)
                            {
                                return (uint)theSlave.McuBoardTempAndVoltages.Voltages[2];
                            },
                            RecordMode.DisabledByDefault, "");
            new ElementData(BindedEqu, numMcuBase + 24u, StrPtrWithParams.New(CStr.CStrDcSys.MCUXVoltageSenseX, numMcu, 3u), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.Volt,
                            delegate
                            {
                                return (uint)theSlave.McuBoardTempAndVoltages.Voltages[3];
                            },
                            delegate(object iNew)
                            {
                                return (uint)theSlave.McuBoardTempAndVoltages.Voltages[3];
                            },
                            RecordMode.DisabledByDefault, "");
            // Temperatures are returned as stored, with no cast, unlike the voltages above.
            // Temps[0] and Temps[1] map to base + 31 and base + 32.
            new ElementData(BindedEqu, numMcuBase + 31u, StrPtrWithParams.New(CStr.CStrDcSys.MCUXTemperatureX, numMcu, 1u), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.Degree,
                            delegate
                            {
                                return theSlave.McuBoardTempAndVoltages.Temps[0];
                            },
                            delegate(object iNew)
                            {
                                return theSlave.McuBoardTempAndVoltages.Temps[0];
                            },
                            RecordMode.DisabledByDefault, "");
            new ElementData(BindedEqu, numMcuBase + 32u, StrPtrWithParams.New(CStr.CStrDcSys.MCUXTemperatureX, numMcu, 2u), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.Degree,
                            delegate
                            {
                                return theSlave.McuBoardTempAndVoltages.Temps[1];
                            },
                            delegate(object iNew)
                            {
                                return theSlave.McuBoardTempAndVoltages.Temps[1];
                            },
                            RecordMode.DisabledByDefault, "");
            // Reads the output voltage of MyMcsShunt0 in millivolts, so its unit differs from the
            // volt-based sense voltages.
            new ElementData(BindedEqu, numMcuBase + 41u, StrPtrWithParams.New(CStr.CStrDcSys.MCUXShuntVoltage, numMcu), StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, ZalmeMex.Elements.Unit.MilliVolt,
                            delegate
                            {
                                return theSlave.MyMcsShunt0.ElecDatas.VoltageOut.Value;
                            },
                            delegate(object iNew)
                            {
                                return theSlave.MyMcsShunt0.ElecDatas.VoltageOut.Value;
                            },
                            RecordMode.DisabledByDefault, "");
            #endregion
        }

        /// <summary>
        /// For each MCU, adds the Description Table
        /// </summary>
        private void AddMcuSlaveDescriptionTable(uint numMcu)
        {
            // Same range check as the other MCU table builders.
            if ((numMcu - 2) >= MyNodesMcuSlave.Count || numMcu < 2)
                return;

            // Uses the same base as the data table, so description and data elements for one MCU
            // share numeric ids but are different element kinds. For example, numMcu = 2 gives
            // descriptions at 501 to 504, 506 and 508.
            uint numMcuBase = (3 + numMcu) * 100;
            NodeMcu theSlave = MyNodesMcuSlave[(int)numMcu - 2];

            // Description values are passed in as they are when this method runs, not through
            // delegates. If the slave's fields change afterwards, these elements are not refreshed
            // by this code.
            new ElementDescription(BindedEqu, numMcuBase + 1u, CStr.CStrGeneric.ProductName, StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, theSlave.ProductName, "");
            new ElementDescription(BindedEqu, numMcuBase + 2u, CStr.CStrGeneric.HardwareReference, StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, theSlave.HwInfo, "");
            new ElementDescription(BindedEqu, numMcuBase + 3u, CStr.CStrGeneric.HardwareRevision, StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, theSlave.HwRev, "");
            new ElementDescription(BindedEqu, numMcuBase + 4u, CStr.CStrGeneric.SoftwareReference, StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, theSlave.SwInfo, "");
            new ElementDescription(BindedEqu, numMcuBase + 6u, CStr.CStrGeneric.SerialNumber, StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, theSlave.SerialNumber, "");
            // The manufacturing date comes from the slave's object dictionary entry, not from a
            // property on the node itself like the other descriptions.
            new ElementDescription(BindedEqu, numMcuBase + 8u, CStr.CStrGeneric.ManufacturingDate, StrPtrWithParams.New(CStr.CStrDcSys.MCUX, numMcu), null, theSlave.TheObjDictStdLandatraEntry.MfgDates, "");
        }
		#endregion

        /// <summary>
        /// Init the config item providing the rectifier driver "DECLARED PRESENT" CANNodeIDs. 
        /// </summary>
        /// <remarks>
        /// NEVER call it constructor because the device is still not instanciated in the sub-rack 
        /// At the very beginning of system configuration execution, as the other configuration items. <br/> 
        /// Owned by the Java emulator, it takes the value (Declared Present IDs) in the proxy since java
        /// applications have no access on standard objdict.
        /// </remarks>
        public void InitEcRectifierDeclaredPresentCANNodeIDs()
        {
            // Makes the method idempotent: once the config item exists, later calls return without
            // creating a second element with id 29.
            if (_ecRectifierDeclaredPresentCANNodeIDs != null)
                return;
           
            #region ElementConfig

            // Reads and writes go through GetRectifierIdsDeclared and SetRectifierIdsDeclared. The
            // element is labelled under Converters and stored in
            // _ecRectifierDeclaredPresentCANNodeIDs, which is what the null check above tests.
            _ecRectifierDeclaredPresentCANNodeIDs = new ElementConfig(BindedEqu, 29u, CStr.CStrDcSys.RectifierIdsDeclared,
                                                                      CStr.CStrGeneric.Converters,
                                                                      null, ZalmeMex.Elements.Unit.NoneString,
                                                                      this.GetRectifierIdsDeclared, this.SetRectifierIdsDeclared
                                                                      , "", "" 
                );
            #endregion
            
        }
        
        /// <summary>
        /// Builds unique Rectifier ID from list of rectifiers that can be turned off while regulation.
        /// Each time that this rectifier is turned off, it is removed from the list so that it can't be turned off anymore
        /// Called only software context java DC emulator
        /// </summary>
        private void SetOneRectifierOn()
        {
            // Counts, per phase, the rectifiers that are both in the automatic-off list and
            // currently present.
            int minPhase1 = 0;
            int minPhase2 = 0;
            int minPhase3 = 0;

            ProxyRectifierCar rect;

            // Every id in the list is looked up in DicoOfRectifiers, so each id held in
            // ListAutomaticRectifierOffId is expected to be a key of that dictionary.
            foreach (uint k in ListAutomaticRectifierOffId)
            {
                rect = ProxyCarOf(DicoOfRectifiers[k]);
                // The phase number comes from the car proxy of the rectifier, while Present is
                // read from the dictionary entry itself.
                switch (rect.PhaseNumber)
                {
                    case 1:
                        if (DicoOfRectifiers[k].Present)
                            minPhase1++;
                        break;
                    case 2:
                        if (DicoOfRectifiers[k].Present)
                            minPhase2++;
                        break;
                    // Any phase number other than 1 or 2 is counted as phase 3 here.
                    default: //3
                        if (DicoOfRectifiers[k].Present)
                            minPhase3++;
                        break;
                }
            }
            // The chosen phase is the one with the highest count. Trace: counts 2, 1, 3 give phase
            // 3; counts 3, 1, 2 give phase 1. Ties go to phase 2 when phases 1 and 2 are equal and
            // phase 3 is not larger. When all counts are 0, phase 2 is chosen and the candidate
            // list below ends up empty.
            int min = 0;
            if (minPhase1 > minPhase2)
            {
                if (minPhase3 > minPhase1)
                    min = 3;
                else
                    min = 1;
            }
            else
            {
                if (minPhase3 > minPhase2)
                    min = 3;
                else
                    min = 2;
            }
            // Gathers present rectifiers in the off-list whose phase equals the chosen one. Here
            // the comparison needs PhaseNumber to be exactly 1, 2 or 3.
            List<uint> lRects = new List<uint>();
            //Extracts all rect of current min phase in list
            foreach (uint i in DicoOfRectifiers.Keys)
            {
                // Walks every key of DicoOfRectifiers, not just the off-list, and filters with
                // Contains. Each check is therefore a linear search of the list.
                if (DicoOfRectifiers[i].Present
                    && ListAutomaticRectifierOffId.Contains(i)
                    && ProxyCarOf(DicoOfRectifiers[i]).PhaseNumber == min)
                    lRects.Add(i);
            }

            //If there are some rect to turn off, takes randomly one in list to turn off (ie not take next one)
            if (lRects.Count > 0)
            {
                // Next(Count) returns an index from 0 to Count - 1, so the pick is always a valid
                // position. Picking at random rather than in order spreads the choice across the
                // rectifiers of that phase.
                uint rectIdToTurnOff = lRects[_rand.Next(lRects.Count)];
                //That we remove from list for next cycles
                ListAutomaticRectifierOffId.Remove(rectIdToTurnOff);
                // Keeps the remaining ids in ascending order after the removal.
                ListAutomaticRectifierOffId.Sort();
            }
        }

        /// <summary>
        /// Resets the list of rectifiers automatically off.
        /// Called only in software context java DC emulator
        /// </summary>
        private void SetNoRectifierOff()
        {
            // Empties the automatic-off list. After this, SetOneRectifierOn finds no candidates
            // and changes nothing until ids are added again.
            ListAutomaticRectifierOffId.Clear();
        }
    }
}
