/*
 * Emulates a T2S inverter shelf with a chosen number of inverter modules and builds every reading
 * from six public settings: output power and voltage, the DC share of the input, DC bus voltage,
 * and per-module nominal W and VA. The constructor creates the node from a random LSS device
 * identity, marks each module present and creates its module object, then links the first output
 * phase, AC input group and DC group to the node. Each EmulateValues call first writes shelf
 * totals, then each module's share of the same figures.
 */
using System;

using ZalmeMex.Monitoring;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Emulation.Site;
using static ZalmeMex.Models.LssDevs;
using System.Security.Cryptography;
using ZalmeMex.Features.Emulation;
using ZalmeMex.CanOpen.Nodes;
using DeviceInfoCanNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
    /// <summary>
    /// Emulate a T2S
    /// </summary>
    public class EmulatedT2S : EmulatedNode
    {
        NodeT2S _myT2S;
        /// <summary>
        /// Keeps the device identity after construction so its product id can be republished on
        /// every update.
        /// </summary>
        DeviceInfoCanNode dic;
        /// <summary>
        /// Sets how many modules are emulated; it bounds both module loops and divides every
        /// per-module share.
        /// </summary>
        Int32 _numberOfModule;


        #region CONSTRUCTOR
        public EmulatedT2S(CompasGlobals compasGlobals, UInt32 id, Int32 numberOfModule)
            : base(compasGlobals, id)
        {

            // Defaults are 2000 W out at 221 V, 40 % of the input power taken from a 53 V DC bus,
            // and 1000 W and 1050 VA nominal per module.
            EmuAcOutPower = 2000;
            EmuAcOutVoltage = 221;
            EmuSplitDc = 0.4f;
            EmuVdc = 53;
            EmuModNominalPowerW = 1000;
            EmuModNominalPowerVA = 1050;

            this._numberOfModule = numberOfModule;
            dic = LssT2S.GetRandomDeviceInfo(CANDriverId, NodeId, 3);
            dic.Emulated = true;
            this._myT2S = new NodeT2S(this.CompasGlobals, this.CanOpenMgr, dic);

            this.MyCanOpenNode = this._myT2S;


            // Modules get 1-based numbers while array slots stay 0-based. The count must not
            // exceed the size of the node's module arrays, or indexing fails.
            for (int i = 0; i < this._numberOfModule; i++)
            {
                this._myT2S.OdLiveModule0XbPresent[i].EmulValue(1);
                this._myT2S.T2SModule[i] = new T2SInverterModule(this._myT2S, (ushort)(i + 1));
            }

            // Only the first output phase, AC group and DC group are linked, and these are the
            // only groups that UpdateSystemValues fills.
            this._myT2S.T2SOutputPhaseInfo[0].LinkWithNode(this._myT2S);
            this._myT2S.T2SPhaseGroup[0].LinkWithNode(this._myT2S);
            this._myT2S.T2SdcGroup[0].LinkWithNode(this._myT2S);

        }
        #endregion

        #region T2S Emulation

        #region system emulation
        private void UpdateSystemValues()
        {
            this._myT2S.TheObjDictStdDeviceEntry.OdProductCode.EmulValue(dic.LssInfo.ProductId);
            this._myT2S.OdMiscLSerialNumber.EmulValue(0xcd);
            this._myT2S.OdMiscWSoftMainRevision.EmulValue(2);
            this._myT2S.OdMiscWSoftSubRevision.EmulValue(0x5b);

            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1WVout.EmulValue(EmuAcOutVoltage);
            // Output current is power over voltage, about 9.05 A with the defaults. The W and VA
            // readings are both set to the output power.
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1WIout.EmulValue(EmuAcOutPower / EmuAcOutVoltage);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IPinAcw.EmulValue((uint)EmuAcOutPower);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IPinAcva.EmulValue((uint)EmuAcOutPower);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1WacOutFreq.EmulValue(50);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BRatioAvailableW.EmulValue(1);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BRatioAvailableVa.EmulValue(7);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BRatioInstalledW.EmulValue(1);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BRatioInstalledVa.EmulValue(7);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbOndCfg.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BRedundancy.EmulValue(0);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IPinDC.EmulValue(0);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1ICurrentPowerInVa.EmulValue((uint)EmuAcOutPower);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1ICurrentPowerInW.EmulValue((uint)EmuAcOutPower);
            // Installed and available power scale with the module count; for example, 3 modules
            // give 3000 W and 3150 VA.
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IInstalledPowerInW.EmulValue((uint)(EmuModNominalPowerW * _numberOfModule));
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IInstalledPowerInVa.EmulValue((uint)(EmuModNominalPowerVA * _numberOfModule));
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IAvailablePowerInW.EmulValue((uint)(EmuModNominalPowerW * _numberOfModule));
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IAvailablePowerInVa.EmulValue((uint)(EmuModNominalPowerVA * _numberOfModule));
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvSeen.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvOk.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvMo.EmulValue(0);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvKo.EmulValue(0);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvNt.EmulValue(0);

            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01WVinAC.Update(EmuAcOutVoltage);
            // The AC input carries the non-DC share: with the defaults this is 0.6 × 2000 = 1200
            // W, and 1200 / 221 ≈ 5.43 A. The split is used as a fraction, so values from 0 to 1
            // keep both shares non-negative.
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01WIinAC.Update(((1 - EmuSplitDc) * EmuAcOutPower) / EmuAcOutVoltage);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01LPinAcw.EmulValue((uint)((1 - EmuSplitDc) * EmuAcOutPower));
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01LPinAcva.EmulValue((uint)((1 - EmuSplitDc) * EmuAcOutPower));
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01WacInFreq.Update(49.99f);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BacInOk.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BNbInvMo.EmulValue(0);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BNbInvKo.EmulValue(0);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BNbInvSeen.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BacInOk.EmulValue((uint)_numberOfModule);

            // The DC input carries the rest: 0.4 × 2000 = 800 W, and 800 / 53 ≈ 15.1 A.
            this._myT2S.T2SdcGroup[0].OdLiveDCGroup01LPinDC.EmulValue((uint)(EmuSplitDc * EmuAcOutPower));
            this._myT2S.T2SdcGroup[0].OdLiveDCGroup01WIinDC.EmulValue((EmuSplitDc * EmuAcOutPower) / EmuVdc);
            this._myT2S.T2SdcGroup[0].OdLiveDCGroup01WVinDC.EmulValue(EmuVdc);




        }
        #endregion

        #region module emulation

        /// <summary>
        /// Writes each module's share of the shelf figures by dividing the totals by the module
        /// count. With a count of zero the loop never runs, so those divisions are never reached.
        /// </summary>
        private void RefreshModules()
        {
            for (int i = 0; i < _numberOfModule; i++)
            {
                T2SInverterModule mod = this._myT2S.T2SModule[i];

                mod.OdLiveModule01BAddress.EmulValue((uint)(i + 1));
                // Serial numbers step by 3 from 0x9e, so module 0 gets 0x9e and module 1 gets
                // 0xa1.
                mod.OdLiveModule01ISerialNumber.EmulValue((uint)(0x9e + i * 3));
                mod.OdLiveModule01WSoftVersion.EmulValue(0xaa);
                mod.OdLiveModule01BPhaseNumber.EmulValue(1);
                mod.OdLiveModule01BGroupAC.EmulValue(1);
                mod.OdLiveModule01BGroupDC.EmulValue(1);
                mod.OdLiveModule01BStatusMod.EmulValue(0);
                mod.OdLiveModule01EStatusACOut.EmulValue(0x00);
                mod.OdLiveModule01EStatusACIn.EmulValue(0);
                mod.OdLiveModule01EStatusDCIn.EmulValue(0);
                mod.OdLiveModule01WTemperature.EmulValue(0x00000130);
                mod.OdLiveModule01WVout.Update(EmuAcOutVoltage);
                // With 2 modules and the defaults, each module carries 1000 W and about 4.52 A.
                // The AC and DC input figures below are divided the same way.
                mod.OdLiveModule01WIout.Update(EmuAcOutPower / (EmuAcOutVoltage * _numberOfModule));
                mod.OdLiveModule01WPoutW.EmulValue((uint)(EmuAcOutPower / _numberOfModule));
                mod.OdLiveModule01WPoutVa.EmulValue((uint)(EmuAcOutPower / _numberOfModule));
                mod.OdLiveModule01BLoadPosition.EmulValue(0);
                mod.OdLiveModule01BLoadRatioW.EmulValue(2);
                mod.OdLiveModule01BLoadRatioVa.EmulValue(7);
                mod.OdLiveModule01WVinAC.Update(EmuAcOutVoltage);
                mod.OdLiveModule01WIinAC.Update((((1) - EmuSplitDc) * EmuAcOutPower) / (EmuAcOutVoltage*_numberOfModule));
                mod.OdLiveModule01WPinAcw.EmulValue((uint)(((1) - EmuSplitDc) * EmuAcOutPower/_numberOfModule));
                mod.OdLiveModule01WPinAcva.EmulValue((uint)(((1) - EmuSplitDc) * EmuAcOutPower / _numberOfModule));
                mod.OdLiveModule01WacInFreq.Update(50);
                mod.OdLiveModule01WVinDC.Update(EmuVdc);
                mod.OdLiveModule01WIinDC.Update((EmuSplitDc * EmuAcOutPower) / (EmuVdc * _numberOfModule));
                mod.OdLiveModule01WPinDC.EmulValue((uint)(EmuSplitDc * EmuAcOutPower / _numberOfModule));
            }
        }

        #endregion

        #region EmulateValues
        override public void EmulateValues()
        {           
            // Both steps read the public Emu settings on every call, so a changed setting shows up
            // in the next update.
            UpdateSystemValues();
            RefreshModules();
        }
        #endregion

        #region attributs
        /// <summary>
        /// These are public float settings. EmuAcOutVoltage and EmuVdc are divisors in float
        /// arithmetic, so a zero value yields infinity or NaN rather than an exception. The (uint)
        /// casts drop the fractional part of finite results.
        /// </summary>
        public float EmuAcOutPower;
        public float EmuAcOutVoltage;
        public float EmuSplitDc;
        public float EmuVdc;
        public float EmuModNominalPowerW;
        public float EmuModNominalPowerVA;
        #endregion



        #endregion
    }


}
