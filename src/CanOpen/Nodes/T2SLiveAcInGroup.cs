/*
 * Holds the ten live AC-input object dictionary entries of one input group (id 1 to 4), all at
 * index 0x2300 plus the id with sub-indexes 0x01 to 0x0A, and exposes them as data-table elements.
 * The constructor builds the entries and adds them to the collection. AddToDataTable then creates
 * one ElementData per entry, whose lambdas read that entry's current Value each time they are
 * evaluated. SetDisableAttributesOnDataTableEntries does nothing until AddToDataTable has run.
 * After that it toggles the elements and unlinks the entries from the node or links them back.
 */
using System;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using OdEntCollection = ZalmeMex.Features.CanOpen.OdEntries.OdEntCollection;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
    public class T2SLiveAcInGroup : OdEntCollection
    {
        /// <summary>
        /// Kept so the entries can be linked back to this node when the group is re-enabled.
        /// </summary>
        private readonly NodeT2S _nodeT2S;
        /// <summary>
        /// Index shared by every entry in the group; for example, id 2 gives 0x2302.
        /// </summary>
        private readonly UInt16 _index;
        private readonly UInt16 _id;

        public OdEntUInt OdLiveACGroup01BNbInvOk;
        public OdEntUInt OdLiveACGroup01BNbInvMo;
        public OdEntUInt OdLiveACGroup01BNbInvKo;
        public OdEntUInt OdLiveACGroup01LPinAcva;
        public OdEntUInt OdLiveACGroup01LPinAcw;
        public OdEntFloat OdLiveACGroup01WacInFreq;
        public OdEntFloat OdLiveACGroup01WVinAC;
        public OdEntFloat OdLiveACGroup01WIinAC;
        public OdEntUInt OdLiveACGroup01BNbInvSeen;
        public OdEntUInt OdLiveACGroup01BacInOk;

        private ZalmeMex.Elements.ElementData EdInputVoltage, EdInputCurrent, EdInputPower, EdInputApparentPower, EdInputFrequency, EdNumberOfModuleDeliveringOutput, EdNumberOfModuleManuallyOff, EdNumberOfModuleInFailure, EdNumberOfModuleSeenByT2S, EdNumberOfModuleStatingAcInputOK;

        public T2SLiveAcInGroup(NodeT2S nodeT2S, UInt16 id)
        {
            // An out-of-range id returns before anything is set, so the collection stays empty and
            // every public entry field stays null.
            if (id < 1 || id > 4)
                return;
            _index = (UInt16)(0x2300 + id);
            _nodeT2S = nodeT2S;
            _id = id;

            // The value after the sub-index is 1 for the module counters, 4 for the two power
            // entries and 2 for the three scaled float readings.
            OdLiveACGroup01BNbInvOk = new OdEntUInt(null, "AcInInvOk" + id, _index, 0x01, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdLiveACGroup01BNbInvOk);
            OdLiveACGroup01BNbInvMo = new OdEntUInt(null, "AcInInvMo" + id, _index, 0x02, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdLiveACGroup01BNbInvMo);
            OdLiveACGroup01BNbInvKo = new OdEntUInt(null, "AcInInvKo" + id, _index, 0x03, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdLiveACGroup01BNbInvKo);
            OdLiveACGroup01LPinAcva = new OdEntUInt(null, "AcInPInVa" + id, _index, 0x04, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdLiveACGroup01LPinAcva);
            OdLiveACGroup01LPinAcw = new OdEntUInt(null, "AcInPinW" + id, _index, 0x05, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdLiveACGroup01LPinAcw);
            // As the trailing comments note, the raw reading is divided by 10, so a raw 500 yields
            // 50.0.
            OdLiveACGroup01WacInFreq = new OdEntFloat(null, "AcInFreq" + id, _index, 0x06, 2, 10000, SomeDelegates.FloatDivideBy10FromUint16);     //freq/10
            Add(OdLiveACGroup01WacInFreq);
            OdLiveACGroup01WVinAC = new OdEntFloat(null, "AcInInV" + id, _index, 0x07, 2, 10000, SomeDelegates.FloatDivideBy10FromUint16);            //Voltage/10
            Add(OdLiveACGroup01WVinAC);
            OdLiveACGroup01WIinAC = new OdEntFloat(null, "AcInInvI" + id, _index, 0x08, 2, 10000, SomeDelegates.FloatDivideBy10FromUint16);            //Ac in/10
            Add(OdLiveACGroup01WIinAC);
            OdLiveACGroup01BNbInvSeen = new OdEntUInt(null, "AcInInvSeen" + id, _index, 0x09, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdLiveACGroup01BNbInvSeen);
            OdLiveACGroup01BacInOk = new OdEntUInt(null, "AcInInvOk" + id, _index, 0x0A, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdLiveACGroup01BacInOk);

        }

        /// <summary>
        /// Applies one disabled flag to all ten elements, then uses the voltage entry's IsLinked as
        /// the link state of the whole group.
        /// </summary>
        public void SetDisableAttributesOnDataTableEntries(bool dis)
        {
            // Any exception from the setters or the link calls is swallowed. Steps that already
            // ran stay applied.
            try
            {
                // The elements are only created by AddToDataTable, so before that call there is
                // nothing to update.
                if (EdInputVoltage == null)
                    return;

                EdInputVoltage.Disabled = dis;
                EdInputCurrent.Disabled = dis;
                EdInputPower.Disabled = dis;
                EdInputApparentPower.Disabled = dis;
                EdInputFrequency.Disabled = dis;
                EdNumberOfModuleDeliveringOutput.Disabled = dis;
                EdNumberOfModuleManuallyOff.Disabled = dis;
                EdNumberOfModuleInFailure.Disabled = dis;
                EdNumberOfModuleSeenByT2S.Disabled = dis;
                EdNumberOfModuleStatingAcInputOK.Disabled = dis;

                // The link state changes only when it disagrees with the request. If dis is true
                // and the entries are linked, they are unlinked. If dis is false and they are
                // unlinked, they are relinked with the stored node. In every other case the state
                // already matches.
                if (dis == OdLiveACGroup01WVinAC.IsLinked)
                {
                    if (dis)
                        UnlinkEntries();
                    else LinkWithNode(_nodeT2S);
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Creates ten elements with consecutive IDs from startID, so the caller must leave that
        /// range free. With startID 100, voltage gets 100, current 101, power 102, apparent power
        /// 103 and frequency 104. The five module counts get 105 to 109. Calling it again replaces
        /// the element fields with new elements.
        /// </summary>
        public void AddToDataTable(Equipment BindedEqu, string groupToAdd, UInt32 startID)
        {
            // Each lastId++ hands the current ID to one element and then advances it, which keeps
            // the order of the statements below equal to the ID order.
            UInt32 lastId = startID;

            EdInputVoltage = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Input Voltage", groupToAdd, "",
                ZalmeMex.Elements.SomeEnum.Unit.Volt, () => OdLiveACGroup01WVinAC.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo), () => OdLiveACGroup01WVinAC.Value, false, "AC input voltage value (V) group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);
            // Current and frequency use "F2", so 2.5 displays as "2.50". The other elements format
            // with the shared culture's default.
            EdInputCurrent = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Input Current", groupToAdd, "",
                ZalmeMex.Elements.SomeEnum.Unit.Ampere, () => OdLiveACGroup01WIinAC.Value.ToString("F2", CompasStaticVars.TheNumberFormat), () => OdLiveACGroup01WIinAC.Value, false, "AC input current value (A) group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);
            EdInputPower = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Input Power", groupToAdd, "",
                ZalmeMex.Elements.SomeEnum.Unit.Watt, () => OdLiveACGroup01LPinAcw.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo), () => OdLiveACGroup01LPinAcw.Value, false, "AC input power value (W) group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);
            // The index is written as a decimal string. For id 1 that is 0x2301, which gives
            // "8961/4".
            EdInputApparentPower = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Input Apparent Power", groupToAdd, _index.ToString() + "/4",
                ZalmeMex.Elements.SomeEnum.Unit.VA, () => OdLiveACGroup01LPinAcva.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo), () => OdLiveACGroup01LPinAcva.Value, false, "AC input apparent power value (VA) group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);
            EdInputFrequency = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Input Frequency", groupToAdd, "",
                ZalmeMex.Elements.SomeEnum.Unit.hertz, () => OdLiveACGroup01WacInFreq.Value.ToString("F2", CompasStaticVars.TheNumberFormat), () => OdLiveACGroup01WacInFreq.Value, false, "AC input frequency (Hz) group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);

            // The five count elements read the byte-sized counter entries. Each shows the raw
            // count with no scaling and no unit.
            EdNumberOfModuleDeliveringOutput = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Number Of Module delivering output", groupToAdd, _index.ToString() + "/4",
                ZalmeMex.Elements.SomeEnum.Unit.None, () => OdLiveACGroup01BNbInvOk.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo), () => OdLiveACGroup01BNbInvOk.Value, false, "Number of modules that are delivering output in the group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);
            EdNumberOfModuleManuallyOff = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Number Of Module manually off", groupToAdd, _index.ToString() + "/4",
                ZalmeMex.Elements.SomeEnum.Unit.None, () => OdLiveACGroup01BNbInvMo.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo), () => OdLiveACGroup01BNbInvMo.Value, false, "Number of modules manually off in the group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);
            EdNumberOfModuleInFailure = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Number Of Module in failure", groupToAdd, _index.ToString() + "/4",
                ZalmeMex.Elements.SomeEnum.Unit.None, () => OdLiveACGroup01BNbInvKo.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo), () => OdLiveACGroup01BNbInvKo.Value, false, "Number of modules that are not delivering output due to a failure in the group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);
            EdNumberOfModuleSeenByT2S = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Number Of Module seen by T2S", groupToAdd, _index.ToString() + "/4",
                ZalmeMex.Elements.SomeEnum.Unit.None, () => OdLiveACGroup01BNbInvSeen.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo), () => OdLiveACGroup01BNbInvSeen.Value, false, "Number of modules seen by T2S in the group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);
            // The last of the ten elements, so the final ID used is startID + 9.
            EdNumberOfModuleStatingAcInputOK = new ZalmeMex.Elements.ElementData(BindedEqu, lastId++, "Number Of Module stating AC input OK", groupToAdd, _index.ToString() + "/4",
                ZalmeMex.Elements.SomeEnum.Unit.None, () => OdLiveACGroup01BacInOk.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo), () => OdLiveACGroup01BacInOk.Value, false, "Number of modules stating AC input is OK group " + _id, ZalmeMex.Elements.SomeEnum.LicOptions.Basic);

        }
    }
}
