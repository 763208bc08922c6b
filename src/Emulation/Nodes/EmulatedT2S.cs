using System;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated T2S inverter shelf: one output phase, one AC input group and one DC input group
    /// shared by numberOfModule inverter modules, with values following the Emu* settings on each
    /// EmulateValues.
    /// </summary>
    public class EmulatedT2S : EmulatedNode
    {
        private readonly NodeT2S _myT2S;
        private readonly DeviceInfoCanOpenNode dic;
        /// <summary>
        /// Number of inverter modules emulated; per-module values are divided by it.
        /// </summary>
        private readonly Int32 _numberOfModule;

        #region CONSTRUCTOR
        public EmulatedT2S(CompasGlobals compasMonitoringGlobals, UInt32 id, Int32 numberOfModule)
            : base(compasMonitoringGlobals, id)
        {
            // Defaults: 2000 W output at 221 V, 40 % of input power taken from DC at 53 V, 1000 W
            // and 1050 VA nominal per module.
            EmuAcOutPower = 2000;
            EmuAcOutVoltage = 221;
            EmuSplitDc = 0.4f;
            EmuVdc = 53;
            EmuModNominalPowerW = 1000;
            EmuModNominalPowerVA = 1050;

            this._numberOfModule = numberOfModule;
            dic = LssT2S.GetRandomDeviceInfo(CANDriverID, NodeID, 3);
            dic.Emulated = true;
            this._myT2S = new NodeT2S(CompasMonitoringGlobals, _CANOpen, dic);
            this.MyCanOpenNode = this._myT2S;

            for (int i = 0; i < this._numberOfModule; i++)
            {
                this._myT2S.OdLiveModule0XbPresent[i].EmulValue(1);
                this._myT2S.T2SModule[i] = new T2SInverterModule(this._myT2S, (ushort)(i + 1));
            }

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
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IInstalledPowerInW.EmulValue((uint)(EmuModNominalPowerW * _numberOfModule));
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IInstalledPowerInVa.EmulValue((uint)(EmuModNominalPowerVA * _numberOfModule));
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IAvailablePowerInW.EmulValue((uint)(EmuModNominalPowerW * _numberOfModule));
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1IAvailablePowerInVa.EmulValue((uint)(EmuModNominalPowerVA * _numberOfModule));
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvSeen.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvOk.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvMo.EmulValue(0);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvKo.EmulValue(0);
            this._myT2S.T2SOutputPhaseInfo[0].OdPhase1BNbInvNt.EmulValue(0);

            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01WVinAC.EmulValue(EmuAcOutVoltage);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01WIinAC.EmulValue(((1 - EmuSplitDc) * EmuAcOutPower) / EmuAcOutVoltage);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01LPinAcw.EmulValue((uint)((1 - EmuSplitDc) * EmuAcOutPower));
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01LPinAcva.EmulValue((uint)((1 - EmuSplitDc) * EmuAcOutPower));
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01WacInFreq.EmulValue(49.99f);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BacInOk.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BNbInvMo.EmulValue(0);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BNbInvKo.EmulValue(0);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BNbInvSeen.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SPhaseGroup[0].OdLiveACGroup01BacInOk.EmulValue((uint)_numberOfModule);
            this._myT2S.T2SdcGroup[0].OdLiveDCGroup01LPinDC.EmulValue((uint)(EmuSplitDc * EmuAcOutPower));
            this._myT2S.T2SdcGroup[0].OdLiveDCGroup01WIinDC.EmulValue((EmuSplitDc * EmuAcOutPower) / EmuVdc);




        }
        #endregion

        #region module emulation
        private void RefreshModules()
        {
            for (int i = 0; i < _numberOfModule; i++)
            {
                T2SInverterModule mod = this._myT2S.T2SModule[i];

                mod.OdLiveModule01BAddress.EmulValue((uint)(i + 1));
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
                mod.OdLiveModule01WVout.EmulValue(EmuAcOutVoltage);
                mod.OdLiveModule01WIout.EmulValue(EmuAcOutPower / (EmuAcOutVoltage * _numberOfModule));
                mod.OdLiveModule01WPoutW.EmulValue((uint)(EmuAcOutPower / _numberOfModule));
                mod.OdLiveModule01WPoutVa.EmulValue((uint)(EmuAcOutPower / _numberOfModule));
                mod.OdLiveModule01BLoadPosition.EmulValue(0);
                mod.OdLiveModule01BLoadRatioW.EmulValue(2);
                mod.OdLiveModule01BLoadRatioVa.EmulValue(7);
                mod.OdLiveModule01WVinAC.EmulValue(EmuAcOutVoltage);
                mod.OdLiveModule01WIinAC.EmulValue((((1) - EmuSplitDc) * EmuAcOutPower) / (EmuAcOutVoltage*_numberOfModule));
                mod.OdLiveModule01WPinAcw.EmulValue((uint)(((1) - EmuSplitDc) * EmuAcOutPower/_numberOfModule));
                mod.OdLiveModule01WPinAcva.EmulValue((uint)(((1) - EmuSplitDc) * EmuAcOutPower / _numberOfModule));
                mod.OdLiveModule01WacInFreq.EmulValue(50);
                mod.OdLiveModule01WVinDC.EmulValue(EmuVdc);
                mod.OdLiveModule01WIinDC.EmulValue((EmuSplitDc * EmuAcOutPower) / (EmuVdc * _numberOfModule));
                mod.OdLiveModule01WPinDC.EmulValue((uint)(EmuSplitDc * EmuAcOutPower / _numberOfModule));
            }
        }

        #endregion

        #region EmulateValues
        override public void EmulateValues()
        {           
            UpdateSystemValues();
            RefreshModules();
        }
        #endregion

        #region attributs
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
