/*
 * Part of the ProxyDcSystemCar class that turns system state into values for display: relay-state
 * text and numbers, rectifier-loss figures, product description entries, alarm relay numbers and
 * rectifier currents. The three loss methods all pass the active, remote-off and
 * efficiency-optimised rectifier counts and the output power to
 * TheRectifierModel.GetSystemLossSimple, and savings are the difference between the two loss
 * results. InitTableDescription rebuilds the description entries from MyNodeMcuMaster, whose
 * values are read through lambdas.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.CanOpen;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;
using ZalmeMex.Entry;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetRelayStateString(bool state)
        {
            // A true state maps to the de-energized text and false to energized, the same mapping
            // as GetRelayStateInt.
            if (state)
            { return ZalmeMex.Strings.CStr.Sensact.Deenergized.Str; }
            else
            { return ZalmeMex.Strings.CStr.Sensact.Energized.Str; }

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetRelayStateInt(bool state)
        {
            // True gives 0 and false gives 1, matching GetRelayStateString.
            if (state)
            { return 0;}
            else
            {  return 1; }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        /// <summary>
        /// return the power consumed by the system with smart optim ((Prect_actif)*(efficiency without optim)+(pmax-prect_actif)*(efficiency optim))
        /// </summary>
        /// <returns></returns>
        public float SystemLossWithOptimization()
        {
            // With 4 active, 1 remote-off and 2 optimised rectifiers, the model gets 2 optimised
            // and 3 non-optimised units; a negative remainder gives 0.
            if (TheRectifierModel != null&&(_numberRectActive +_numberRectRemoteOff-_numberRectEfficiencyOptimised) >= 0)
            {
              return TheRectifierModel.GetSystemLossSimple(TheOutput.Power, _numberRectEfficiencyOptimised, _numberRectActive + _numberRectRemoteOff - _numberRectEfficiencyOptimised);
            }
            return 0.0f;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
      
        /// <summary>
        ///  return the power consumed by the system without smart optim (Prect_actif*(efficiency without optim))
        /// </summary>
        /// <returns></returns>
        public float SystemLossWithoutOptimization()
        {
            if (TheRectifierModel != null)
            { return TheRectifierModel.GetSystemLossSimple(TheOutput.Power, _numberRectActive + _numberRectRemoteOff,0u);}
            return 0.0f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        
        /// <summary>
        /// return the power saved by the smart optim (Prect_actif*(efficiency without optim))-((Prect_actif)*(efficiency without optim)+(pmax-prect_actif)*(efficiency optim))  
        /// </summary>
        /// <returns></returns>
        public float GetSmartSavingsInWatt()
        {
          if (TheRectifierModel == null)
            { return 0.0f; }
            // Without this guard, the optimised loss would be 0, and the savings would wrongly
            // equal the whole unoptimised loss.
            if (_numberRectActive + _numberRectRemoteOff < _numberRectEfficiencyOptimised)
            { return 0.0f; }
          
            TheRectifierModel.GetSystemLossSimple(TheOutput.Power, _numberRectActive+ _numberRectRemoteOff, 0u);
            // For example, an unoptimised loss of 120 W and an optimised loss of 90 W give 30 W
            // saved.
            float result = SystemLossWithoutOptimization()- SystemLossWithOptimization();
            return result;
        }
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableDescription()
        {
            // Clearing first keeps repeated calls from adding duplicate entries.
            TableDescription.Clear();

            if (MyNodeMcuMaster != null)
            {
                // Ids 1 and 2 are set in both branches, so the summary list below can always refer
                // to them.
                MyDcSystem.AddStandardEquipmentDescriptionReference(1u, 2u,   MyNodeMcuMaster.ProductName);

                // The lambdas read MyNodeMcuMaster when a value is requested, not when the entry
                // is built.
                new ElementDescription(BindedEqu, 11u, CStr.Gen.ProductName, CStr.Gen.Description, CStr.Gen.ProductInfo, () => (MyNodeMcuMaster.ProductName), "The product name of the DC system monitoring");
                new ElementDescription(BindedEqu, 12u, CStr.Gen.HardwareReference, CStr.Gen.Description, CStr.Gen.ProductInfo, () => (MyNodeMcuMaster.HwInfo), "The hardware reference of the DC system monitoring");
                // The software, serial and date entries also carry the Asset licence option.
                new ElementDescription(BindedEqu, 14u, CStr.Gen.SoftwareReference, CStr.Gen.Description, CStr.Gen.ProductInfo, () => (MyNodeMcuMaster.SwInfo), null, "The software reference of the DC system monitoring", LicInfo.Asset);
                new ElementDescription(BindedEqu, 16u, CStr.Gen.SerialNumber, CStr.Gen.Description, CStr.Gen.ProductInfo, () => (MyNodeMcuMaster.SerialNumber), null, "The serial number of the DC system monitoring", LicInfo.Asset);
                new ElementDescription(BindedEqu, 18u, CStr.Gen.ManufacturingDate, CStr.Gen.Description, CStr.Gen.ProductInfo, () => (MyNodeMcuMaster.MfgDate), null, "The production date of the DC system monitoring", LicInfo.Asset);
            }
            else
            {
                MyDcSystem.AddStandardEquipmentDescriptionReference(1u, 2u, "");
            }
            // Only ids 1, 2, 11 and 14 appear in the summary. When there is no master node, ids 11
            // and 14 are not created here.
            BindedEqu.DescriptionIdsToDisplayInSummary = new ListOfIds() { 1u, 2u, 11u, 14u };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint TryGetRelay(uint number)
        {
            // An id missing from TableAlarm reads as relay 0.
            if (TableAlarm.Contains(number))
            { return (uint)TableAlarm[number].RelayNumber; }
            return 0;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TrySetRelay(uint number, int value)
        {
            // Only relay numbers 0 to 4 are stored. Other values, and ids missing from the table,
            // are ignored without any error.
            if (TableAlarm.Contains(number) && value < 5 && value >= 0)
            {
                TableAlarm[number].RelayNumber = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float TryGetRectifierCurrent(uint id)
        {
            // An unknown id, or any exception while reading the current, gives 0.
            try
            {
                 if (DicoOfRectifiers.ContainsKey(id))
                 { return DicoOfRectifiers[id].ProxyRectifierCar.OutputCurrent.Value; }
                 return 0.0f;
            }
            catch (Exception)
            {
                return 0.0f;
            }
        }
    }
}
