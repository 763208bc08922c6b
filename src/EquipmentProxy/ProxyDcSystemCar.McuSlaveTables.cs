/*
 * Registers the configuration, data and description elements for one slave MCU node, and picks
 * which automatically switched-off rectifiers may come back on. The three Add methods share one
 * guard: numMcu must lie from 2 to MyNodesMcuSlave.Count + 1, and slave numMcu maps to
 * MyNodesMcuSlave[numMcu - 2]. Each Add method computes a per-MCU base number and creates elements
 * at fixed offsets from it. The data and description elements read the node through lambdas, so
 * they report the node's current values each time they are read rather than values copied at
 * registration. The rectifier methods only edit ListAutomaticRectifierOffId, the shared list of
 * rectifier ids held off automatically.
 */
using System;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Models;
using ZalmeMex.Features.Strings;
using ZalmeMex.EquipmentBase;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        #region Méthodes publiques.

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetOneRectifierOn()
        {
            // Per-phase counts of present rectifiers that are currently in the automatic-off list;
            // any PhaseNumber other than 1 or 2 is counted under phase 3.
            int nbrPhase1 = 0;
            int nbrPhase2 = 0;
            int nbrPhase3 = 0;

            foreach (uint id in ListAutomaticRectifierOffId)
            {
                // on ne compte que les redresseurs présents
                if (DicoOfRectifiers[id].ProxyRectifierCar.PhaseNumber == 1)
                {
                    if (DicoOfRectifiers[id].Present)
                    {
                        nbrPhase1++;
                    }
                }
                else if (DicoOfRectifiers[id].ProxyRectifierCar.PhaseNumber == 2)
                {
                    if (DicoOfRectifiers[id].Present)
                    {
                        nbrPhase2++;
                    }
                }
                else
                {
                    if (DicoOfRectifiers[id].Present)
                    {
                        nbrPhase3++;
                    }
                }
            }

            // Picks the phase with the most present, held-off rectifiers; ties favour 2 over 1 and
            // 1 or 2 over 3, because only strict "greater than" moves the choice. Example: counts
            // 2, 1, 2 give 2 > 1, then 2 > 2 fails, so phase 1. When all counts are zero, phase 2
            // is chosen and the list below stays empty.
            int randomPhaseToAllow = 0;

            if (nbrPhase1 > nbrPhase2)
            {
                if (nbrPhase3 > nbrPhase1)
                {
                    randomPhaseToAllow = 3;
                }
                else
                {
                    randomPhaseToAllow = 1;
                }
            }
            else
            {
                if (nbrPhase3 > nbrPhase2)
                {
                    randomPhaseToAllow = 3;
                }
                else
                {
                    randomPhaseToAllow = 2;
                }
            }

            // Collects the candidates of the chosen phase; the test here needs PhaseNumber exactly
            // 3, so rectifiers with an unusual phase number that were counted as phase 3 above are
            // never picked.
            System.Collections.Generic.List<uint> listIds = new System.Collections.Generic.List<uint>();
            foreach (uint id in DicoOfRectifiers.Keys)
            {
                if (DicoOfRectifiers[id].Present)
                {
                    if (ListAutomaticRectifierOffId.Contains(id))
                    {
                        if (DicoOfRectifiers[id].ProxyRectifierCar.PhaseNumber == (uint)randomPhaseToAllow)
                        {
                            listIds.Add(id);
                        }
                    }
                }
            }
            // With no candidates, the off list is left unchanged.
            if (listIds.Count > 0)
            {
                // One candidate is picked at random; removing it from the off list lets exactly
                // one rectifier back on per call, and the list is re-sorted afterwards to keep it
                // in ascending id order.
                uint idToBeOn = listIds[_rand.Next(listIds.Count)];

                ListAutomaticRectifierOffId.Remove(idToBeOn);
                ListAutomaticRectifierOffId.Sort();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetNoRectifierOff()
        {
            // Emptying the list leaves no rectifier held off automatically.
            ListAutomaticRectifierOffId.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddMcuSlaveConfigTable(uint numMcu)
        {
            // numMcu is unsigned, so for 0 or 1 the subtraction wraps to a large value and the
            // first test already rejects them; only 2 to MyNodesMcuSlave.Count + 1 passes.
            if ((numMcu - 2) >= MyNodesMcuSlave.Count || (numMcu < 2))
            {
                return;
            }

            // Config base for this slave, e.g. numMcu 2 gives 1500, so the elements below get 1501
            // to 1504 and 1508; offsets 5 to 7 are left unused.
            uint eqN = (13 + numMcu) * 100;

            ExpressionEvalEqu exp;

            // Each condition gets its own expression object initialised to "False", so by default
            // none of the dry alarms or the LVD/PLD driver-off condition is set.
            exp = new ExpressionEvalEqu(this.BindedEqu, "False");
            new ElementConfig(BindedEqu, eqN + 1, CStr.DcSyst.DryAlarm1BooleanCondition, StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, SomeEnum.Unit.NoneString, exp, "");

            exp = new ExpressionEvalEqu(this.BindedEqu, "False");
            new ElementConfig(BindedEqu, eqN + 2, CStr.DcSyst.DryAlarm2BooleanCondition, StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, SomeEnum.Unit.NoneString, exp, "");

            exp = new ExpressionEvalEqu(this.BindedEqu, "False");
            new ElementConfig(BindedEqu, eqN + 3, CStr.DcSyst.DryAlarm3BooleanCondition, StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, SomeEnum.Unit.NoneString, exp, "");

            exp = new ExpressionEvalEqu(this.BindedEqu, "False");
            new ElementConfig(BindedEqu, eqN + 4, CStr.DcSyst.DryAlarm4BooleanCondition, StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, SomeEnum.Unit.NoneString, exp, "");

            exp = new ExpressionEvalEqu(this.BindedEqu, "False");
            new ElementConfig(BindedEqu, eqN + 8, CStr.DcSyst.LvdPldDriverOffBooleanCondition, StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, SomeEnum.Unit.NoneString, exp, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddMcuSlaveDataTable(uint numMcu)
        {
            if ((numMcu - 2) >= MyNodesMcuSlave.Count || (numMcu < 2))
            {
                return;
            }

            // Data base for this slave, e.g. numMcu 2 gives 500 and reads MyNodesMcuSlave[0];
            // offsets 1 to 8 are digital inputs, 21 to 24 voltages, 31 and 32 temperatures, 41 the
            // shunt voltage.
            uint eqN = (3 + numMcu) * 100;
            // Captured by every lambda below, so each element keeps reading this node object for
            // as long as it exists.
            NodeMcu currentNode = MyNodesMcuSlave[(int)numMcu - 2];

            // Data common

            new ElementData(BindedEqu, eqN + 1, StrPtrWithParams.New(CStr.DcSyst.MCUXDigitalInputX, numMcu, 1), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                 SomeEnum.Unit.NoneNumber, () => { return currentNode.Bid1Data; }, () => { return currentNode.Bid1Timestamp; }, RecordMode.DisabledByDefault, "");

            // Inputs 1 to 4 are created for every MCU model; each element pairs a value getter
            // with a timestamp getter.
            new ElementData(BindedEqu, eqN + 2, StrPtrWithParams.New(CStr.DcSyst.MCUXDigitalInputX, numMcu, 2), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                 SomeEnum.Unit.NoneNumber, () => { return currentNode.Bid2Data; }, () => { return currentNode.Bid2Timestamp; }, RecordMode.DisabledByDefault, "");

            new ElementData(BindedEqu, eqN + 3, StrPtrWithParams.New(CStr.DcSyst.MCUXDigitalInputX, numMcu, 3), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                 SomeEnum.Unit.NoneNumber, () => { return currentNode.Bid3Data; }, () => { return currentNode.Bid3Timestamp; }, RecordMode.DisabledByDefault, "");

            new ElementData(BindedEqu, eqN + 4, StrPtrWithParams.New(CStr.DcSyst.MCUXDigitalInputX, numMcu, 4), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                 SomeEnum.Unit.NoneNumber, () => { return currentNode.Bid4Data; }, () => { return currentNode.Bid4Timestamp; }, RecordMode.DisabledByDefault, "");


            // Only these MCU models get digital inputs 5 to 8; for any other model offsets 5 to 8
            // stay empty in this table.
            if (McuModel == PellaNors.MCU30110M6 || McuModel == PellaNors.MCU3096 ||
               McuModel == PellaNors.MCU30125 || McuModel == PellaNors.MCU0024 || McuModel == PellaNors.MCU3048M6)
            {

                new ElementData(
                    this.BindedEqu,
                    eqN + 5,
                    StrPtrWithParams.New(CStr.DcSyst.MCUXDigitalInputX, numMcu, 5),
                    StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu),
                    null,
                    SomeEnum.Unit.NoneNumber,
                    () => { return currentNode.Bid5Data; },
                    () => { return currentNode.Bid5Timestamp; },
                    RecordMode.DisabledByDefault,
                    ""
                );

                new ElementData(
                    this.BindedEqu,
                    eqN + 6,
                    StrPtrWithParams.New(CStr.DcSyst.MCUXDigitalInputX, numMcu, 6),
                    StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu),
                    null,
                    SomeEnum.Unit.NoneNumber,
                    () => { return currentNode.Bid6Data; },
                    () => { return currentNode.Bid6Timestamp; },
                    RecordMode.DisabledByDefault,
                    ""
                );

                new ElementData(
                    this.BindedEqu,
                    eqN + 7,
                    StrPtrWithParams.New(CStr.DcSyst.MCUXDigitalInputX, numMcu, 7),
                    StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu),
                    null,
                    SomeEnum.Unit.NoneNumber,
                    () => { return currentNode.Bid7Data; },
                    () => { return currentNode.Bid7Timestamp; },
                    RecordMode.DisabledByDefault,
                    ""
                );

                new ElementData(
                    this.BindedEqu,
                    eqN + 8,
                    StrPtrWithParams.New(CStr.DcSyst.MCUXDigitalInputX, numMcu, 8),
                    StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu),
                    null,
                    SomeEnum.Unit.NoneNumber,
                    () => { return currentNode.Bid8Data; },
                    () => { return currentNode.Bid8Timestamp; },
                    RecordMode.DisabledByDefault,
                    ""
                );
            }

            // The voltage sense value and its second getter come from helper methods on the node
            // rather than from direct properties.
            new ElementData(BindedEqu, eqN + 21, StrPtrWithParams.New(CStr.DcSyst.MCUXVoltageSense, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                SomeEnum.Unit.Volt, () => GetDataCharto181(currentNode), () => GetDataCharto182(currentNode), RecordMode.DisabledByDefault, "");

            // Voltage senses 1 to 3 sit at offsets 22 to 24, each with its own pair of helper
            // getters.
            new ElementData(BindedEqu, eqN + 22, StrPtrWithParams.New(CStr.DcSyst.MCUXVoltageSenseX, numMcu, 1), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                SomeEnum.Unit.Volt, () => GetDataCharto191(currentNode), () => GetDataCharto192(currentNode), RecordMode.DisabledByDefault, "");

            new ElementData(BindedEqu, eqN + 23, StrPtrWithParams.New(CStr.DcSyst.MCUXVoltageSenseX, numMcu, 2), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                SomeEnum.Unit.Volt, () => GetDataCharto201(currentNode), () => GetDataCharto202(currentNode), RecordMode.DisabledByDefault, "");

            new ElementData(BindedEqu, eqN + 24, StrPtrWithParams.New(CStr.DcSyst.MCUXVoltageSenseX, numMcu, 3), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                SomeEnum.Unit.Volt, () => GetDataCharto203(currentNode), () => GetDataCharto204(currentNode), RecordMode.DisabledByDefault, "");

            // Temperatures 1 and 2 use the Degree unit and sit at offsets 31 and 32.
            new ElementData(BindedEqu, eqN + 31, StrPtrWithParams.New(CStr.DcSyst.MCUXTemperatureX, numMcu, 1), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                SomeEnum.Unit.Degree, () => GetDataCharto211(currentNode), () => GetDataCharto212(currentNode), RecordMode.DisabledByDefault, "");

            new ElementData(BindedEqu, eqN + 32, StrPtrWithParams.New(CStr.DcSyst.MCUXTemperatureX, numMcu, 2), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                SomeEnum.Unit.Degree, () => GetDataCharto221(currentNode), () => GetDataCharto222(currentNode), RecordMode.DisabledByDefault, "");

            // Shunt voltage is reported in millivolts, unlike the other voltages in this table.
            new ElementData(BindedEqu, eqN + 41, StrPtrWithParams.New(CStr.DcSyst.MCUXShuntVoltage, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null,
                SomeEnum.Unit.mVolt, () => GetDataCharto231(currentNode), () => GetDataCharto232(currentNode), RecordMode.DisabledByDefault, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddMcuSlaveDescriptionTable(uint numMcu)
        {
            // Same range check as the other two Add methods.
            if ((numMcu - 2) >= MyNodesMcuSlave.Count || (numMcu < 2))
            {
                return;
            }

            // Uses the same base formula as the data table, e.g. numMcu 2 gives 500, so
            // description offsets are counted from the same number as the data offsets.
            uint eqN = (3 + numMcu) * 100;
            // Same node index as the data table, so both tables describe the same physical slave.
            NodeMcu currentNode = MyNodesMcuSlave[(int)numMcu - 2];
            // Description Data
            new ElementDescription(BindedEqu, eqN + 1, StrPtrWithParams.New(CStr.DcSyst.MCUXProductName, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, () => currentNode.ProductName, "");
            // Offset 5 is not registered.
            new ElementDescription(BindedEqu, eqN + 2, StrPtrWithParams.New(CStr.DcSyst.MCUXHardwareReference, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, () => currentNode.HwInfo, "");
            // Each description getter reads a node property lazily, so a value filled in later on
            // the node appears without re-registering.
            new ElementDescription(BindedEqu, eqN + 3, StrPtrWithParams.New(CStr.DcSyst.MCUXHardwareRevision, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, () => currentNode.HWRev, "");
            new ElementDescription(BindedEqu, eqN + 4, StrPtrWithParams.New(CStr.DcSyst.MCUXSoftwareReference, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, () => currentNode.SwInfo, "");
            // Serial number goes at offset 6; offset 5 is skipped.
            new ElementDescription(BindedEqu, eqN + 6, StrPtrWithParams.New(CStr.DcSyst.MCUXSerialNumber, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, () => currentNode.SerialNumber, "");

            // Manufacturing ID and date take the last two offsets, 7 and 8.
            new ElementDescription(BindedEqu, eqN + 7, StrPtrWithParams.New(CStr.DcSyst.MCUXManufacturingID, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, () => currentNode.MfgID, "");

            new ElementDescription(BindedEqu, eqN + 8, StrPtrWithParams.New(CStr.DcSyst.MCUXManufacturingDate, numMcu), StrPtrWithParams.New(CStr.DcSyst.MCUX, numMcu), null, () => currentNode.MfgDate, "");
        } 

        #endregion
    }
}
