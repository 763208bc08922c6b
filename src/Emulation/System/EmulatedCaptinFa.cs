/*
 * Emulates a whole DC system made of one monitoring MCU, a set of rectifiers of one supported
 * product and an optional SAM extension, with IDs derived from the system number. Every
 * constructor overload forwards to StartCaptinFaEmulation and fills the options it leaves out with
 * defaults. RefreshEmulation is meant to be called repeatedly. Each call advances a 49-step cycle
 * that changes loads, requests SAM access, and simulates an AC failure and its recovery. It then
 * refreshes every emulated node and, once only, pushes the RS485 configuration string to the SAM.
 */
namespace ZalmeMex.Emulation.System
{
    #region using

    using global::System;

    using ZalmeMex.Emulation.Nodes;
    using ZalmeMex.Features.Emulation.Nodes;
    using EmulatedExtensionSam = ZalmeMex.Features.Emulation.Nodes.EmulatedExtensionSam;
    using EmulatedMcu0948 = ZalmeMex.Features.Emulation.Nodes.EmulatedMcu0948;
    using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
    using ZalmeMex.Devices;
    using ZalmeMex.Monitoring;
    using ZalmeMex.Inventory;
    using ZalmeMex.CanOpen;
    using ZalmeMex.CanOpen.Nodes;

    using ZalmeMex.Models;
    #endregion

    public class EmulatedCaptinFa : EmulatedSystem
    {
        private EmulatedMcu0948 _monitoring1;
        private Emulated850W[] rect850W;
        private Emulated1000W[] rect1000W;
        private EmulatedExtensionSam _extensionTornenia1;
        /// <summary>
        /// Number of rectifiers; the constructor replaces this default with numberOfRect, and every
        /// rectifier loop runs up to it.
        /// </summary>
        uint rectQt = 4;

        /// <summary>
        /// Set after the first SAM refresh so that the RS485 string is applied only once.
        /// </summary>
        bool isRs485SamConfigured;
        string Rs485Sam0948config;
        /// <summary>
        /// Step counter for the RefreshEmulation cycle, incremented at the start of each call.
        /// </summary>
        private int _state = 0;

        /// <summary>
        /// Defaults used here: SAM present, SAM input refresh on, MCU specific ID 0, and no NiMh
        /// variant.
        /// </summary>
        public EmulatedCaptinFa(CompasGlobals compasMonitoringGlobals,
            uint dcId, PellaNorRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948)
            : base(compasMonitoringGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, false, false, 0, false);
        }

        public EmulatedCaptinFa(CompasGlobals compasMonitoringGlobals,
            uint dcId, PellaNorRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam)
            : base(compasMonitoringGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, noSam, false, 0, false);
        }

        public EmulatedCaptinFa(CompasGlobals compasMonitoringGlobals,
            uint dcId, PellaNorRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam, uint mcuSpecificNodeId)
            : base(compasMonitoringGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, noSam, false, mcuSpecificNodeId, false);
        }

        public EmulatedCaptinFa(CompasGlobals compasMonitoringGlobals,
            uint dcId, PellaNorRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam, uint mcuSpecificNodeId, bool NiMh)
            : base(compasMonitoringGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, noSam, false, mcuSpecificNodeId, NiMh);
        }

        public EmulatedCaptinFa(CompasGlobals compasMonitoringGlobals,
            uint dcId, PellaNorRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam, bool noRefreshInputSam)
            : base(compasMonitoringGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, noSam, noRefreshInputSam, 0, false);
        }

        private void StartCaptinFaEmulation(uint dcId, PellaNorRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam, bool noRefreshInputSam, uint mcuSpecificId, bool nimh)
        {
            rectQt = numberOfRect;
            // Only system numbers 1 to 4 and 11 to 14 pass these checks; 0, 5 to 10, and 15 upward
            // throw.
            if ((dcId <= 0) || (dcId >= 5))
            {
                if ((dcId <= 10) || (dcId >= 15))
                {
                    throw new Exception("Impossible configuration");
                }
            }
            uint additionnalOneMsIDs = 0;
            // MCU specific IDs 1 and 2 shift every rectifier ID up by two.
            if ((mcuSpecificId == 1) || (mcuSpecificId == 2))
                additionnalOneMsIDs = 2;
            // Integer division makes this 0 for systems 1 to 4 and 1000 for systems 11 to 14; the
            // next step then folds 11 to 14 down to 1 to 4.
            uint hundred = (dcId / 10) * 1000; //0 or 1000
            if (dcId > 10)
                dcId -= 10;

            // Six rectifiers widen the MCU's extension limit to 6; any other count keeps it at 4.
            uint _maxNumberOfRectExtens = 4;
            if (numberOfRect == 6)
                _maxNumberOfRectExtens = 6;

            // The MCU ID is base + 100 + system, so system 12 gives 1000 + 100 + 2 = 1102.
            _monitoring1 = new EmulatedMcu0948(CompasMonitoringGlobals,
                hundred + 100 + dcId, numberOfRect, _maxNumberOfRectExtens, mcuSpecificId, nimh ? EmulatedMcu0948.AlternateMcu.Nimh : EmulatedMcu0948.AlternateMcu.Default);
            // The product is matched by reference against three known instances; any other product
            // throws after the MCU has already been created.
            if ((ReferenceEquals(productRectifier, PellaNors.RectCAR0948TN)))
            {
                rect850W = new Emulated850W[rectQt];
                for (uint i = 0; i < rectQt; i++)
                {
                    // Rectifier IDs start at base + 1 + shift and step by 5 per system, so system
                    // 12 with no shift gives 1006, 1007 and so on.
                    rect850W[i] = new Emulated850W(CompasMonitoringGlobals,
                        hundred + 1 + additionnalOneMsIDs + i + (dcId - 1) * 5);
                }
            }
            else if ((ReferenceEquals(productRectifier, PellaNors.RectCAR1048TN1A)))
            {
                rect1000W = new Emulated1000W[rectQt];
                for (uint i = 0; i < rectQt; i++)
                {
                    rect1000W[i] = new Emulated1000W(CompasMonitoringGlobals,
                        hundred + 1 + additionnalOneMsIDs + i + (dcId - 1) * 5, productRectifier, false);
                }
            }
            else if ((ReferenceEquals(productRectifier, PellaNors.RectECOR1048TN)))
            {
                rect1000W = new Emulated1000W[rectQt];
                for (uint i = 0; i < rectQt; i++)
                {
                    rect1000W[i] = new Emulated1000W(CompasMonitoringGlobals,
                        hundred + 1 + additionnalOneMsIDs + i + (dcId - 1) * 5, productRectifier, false);
                }
            }
            else
            {
                throw new Exception("Impossible configuration");
            }
            // Without a SAM this field stays null, which the load and refresh code both check for.
            if (!noSam)
            {
                _extensionTornenia1 = new EmulatedExtensionSam(CompasMonitoringGlobals,
                    hundred + 110 + dcId);
                _extensionTornenia1.NoGpiRefresh = noRefreshInputSam;
            }
            // Stored now and applied on the first RefreshEmulation call that has a SAM.
            Rs485Sam0948config = rs485StringInSam0948;
        }

        /// <summary>
        /// Sets one load on the MCU and on every rectifier; only one of the two arrays is ever
        /// built, so each is null-checked.
        /// </summary>
        public void UpdateDcload1(int load)
        {
            if (_monitoring1 != null)
                _monitoring1.Dcload = load;
            for (int i = 0; i < rectQt; i++)
            {
                if (rect850W != null && rect850W[i] != null)
                    rect850W[i].Dcload = load;
                if (rect1000W != null && rect1000W[i] != null)
                    rect1000W[i].Dcload = load;
            }
        }

        public override void RefreshEmulation()
        {
            // Incrementing before the checks means the first call runs step 1, and steps without a
            // branch only refresh values.
            _state += 1;
            // Step 4 sends a fixed access request to the SAM when one exists.
            if (_state == 0)
            {
                //Set loads
                UpdateDcload1(67);
            }
            else if (_state == 4)
            {
                //Request access on SAM
                if (_extensionTornenia1 != null)
                    _extensionTornenia1.EmulateAccessRequest(0xA6F140E8);
            }
            else if (_state == 20)
            {
                //Stop charger
                if (_monitoring1 != null)
                    _monitoring1.ACFailure = true;
                // Step 20 flags an AC failure on the MCU and disables every rectifier; step 30
                // reverses both.
                for (int i = 0; i < rectQt; i++)
                {
                    if (rect850W != null && rect850W[i] != null)
                        rect850W[i].Enabled = false;
                    if (rect1000W != null && rect1000W[i] != null)
                        rect1000W[i].Enabled = false;
                }
            }
            else if (_state == 30)
            {
                //Restart charger
                if (_monitoring1 != null)
                    _monitoring1.ACFailure = false;
                for (int i = 0; i < rectQt; i++)
                {
                    if (rect850W != null && rect850W[i] != null)
                        rect850W[i].Enabled = true;
                    if (rect1000W != null && rect1000W[i] != null)
                        rect1000W[i].Enabled = true;
                }
            }
            //Set loads
            else if (_state == 35)
            {
                // Step 35 raises the load to 70 and step 40 raises it to 80; the load stays there
                // until the cycle resets.
                UpdateDcload1(70);
            }
            else if (_state == 40)
            {
                UpdateDcload1(80);
            }
            // After step 48 the counter returns to 0 and the load goes back to 67, so the cycle
            // repeats every 49 calls.
            if (_state > 48)
            {
                _state = 0;
                UpdateDcload1(67);
            }
            // Every call, whatever the step, pushes current values into all nodes, so load and
            // enable changes show at once.
            if (_monitoring1 != null)
                _monitoring1.RefreshValues();
            for (int i = 0; i < rectQt; i++)
            {
                if (rect850W != null && rect850W[i] != null)
                    rect850W[i].RefreshValues();
                if (rect1000W != null && rect1000W[i] != null)
                    rect1000W[i].RefreshValues();
            }
            if (_extensionTornenia1 != null)
            {
                _extensionTornenia1.RefreshValues();
                // The SAM's RS485 configuration is forced once, after its first value refresh.
                if (!isRs485SamConfigured)
                {
                    // A null or empty string still counts as configured, so in that case no RS485
                    // setting is ever forced.
                    if (string.IsNullOrEmpty(Rs485Sam0948config))
					{
						isRs485SamConfigured = true;
						return;
					}
					_extensionTornenia1.MyNode.ForceRs485Config(Rs485Sam0948config);
					isRs485SamConfigured = true;
                }
            }
        }
    }
}
