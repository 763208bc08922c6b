/*
 * Emulates a DC system of one EmulatedMcu0948 controller, a set of 850 W or 1000 W rectifiers and,
 * unless disabled, an EmulatedExtensionSam, all given CAN node ids derived from dcId. The four
 * constructors differ only in their defaults, and each delegates to StartCaptinFaEmulation, which
 * checks the configuration and creates the nodes. Each RefreshEmulation call advances a step
 * counter that drives a repeating scenario of load changes, an access request and an AC failure
 * with rectifier shutdown, and then refreshes every node. The RS-485 string for the extension is
 * stored at construction and pushed to its node once, on the first refresh.
 */
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedCaptinFa : EmulatedSystem
    {
        private EmulatedMcu0948 _monitoring1; // to managed 6 digital inputs
        /// <summary>
        /// Only one of these arrays is created, chosen by the rectifier product, and the other
        /// stays null, which is why every loop checks both.
        /// </summary>
        private Emulated850W[] _rect850W;
        private Emulated1000W[] _rect1000W;

        private EmulatedExtensionSam _extensionTornenia1;

        /// <summary>
        /// Replaced by numberOfRect in StartCaptinFaEmulation; every loop over the rectifier arrays
        /// runs to this count.
        /// </summary>
        private uint _rectQt = 4;

        /// <summary>
        /// Set on the first refresh that has an extension, so the RS-485 string is pushed at most
        /// once.
        /// </summary>
        private bool _isRs485SamConfigured;

        private string _rs485Sam0948Config;

        /// <summary>
        /// Step counter for the scenario in RefreshEmulation; it is incremented before the step is
        /// chosen, so the first call sees 1.
        /// </summary>
        private int _state;

        public EmulatedCaptinFa(CompasGlobals compasGlobals, uint dcId,
            LandatraProductRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948)
            : base(compasGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, false, false, 0, EmulatedMcu0948.AlternateMcu.Default);
        }

        public EmulatedCaptinFa(CompasGlobals compasGlobals, uint dcId,
            LandatraProductRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam)
            : base(compasGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, noSam, false, 0, EmulatedMcu0948.AlternateMcu.Default);
        }

        public EmulatedCaptinFa(CompasGlobals compasGlobals, uint dcId,
            LandatraProductRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam, uint mcuSpecificNodeId, EmulatedMcu0948.AlternateMcu alternate)
            : base(compasGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, noSam, false, mcuSpecificNodeId, alternate);
        }

        public EmulatedCaptinFa(CompasGlobals compasGlobals, uint dcId,
            LandatraProductRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam, bool noRefreshInputSam)
            : base(compasGlobals)
        {
            StartCaptinFaEmulation(dcId, productRectifier, numberOfRect, rs485StringInSam0948, noSam, noRefreshInputSam, 0, EmulatedMcu0948.AlternateMcu.Default);
        }

        private void StartCaptinFaEmulation(uint dcId,
            LandatraProductRectifier productRectifier, uint numberOfRect, string rs485StringInSam0948, bool noSam, bool noRefreshInputSam, uint mcuSpecificId, EmulatedMcu0948.AlternateMcu alternate)
        {
            _rectQt = numberOfRect;

            // Accepts dcId 1 to 4 or 11 to 14; any other value, including 0, throws before any
            // node is created.
            if (!(dcId > 0 && dcId < 5 || dcId > 10 && dcId < 15))
            {
                throw new global::System.Exception("Impossible configuration");
            }
            // With mcuSpecificId 1 or 2, every rectifier node id is shifted up by two.
            uint rectId = (uint)(mcuSpecificId == 1 || mcuSpecificId == 2 ? 2 : 0);
            // Ids 11 to 14 select a second block of node ids 1000 higher: dcId 12 gives offset
            // 1000, and dcId 3 gives 0. The offset must be taken before dcId is reduced below.
            uint offset = (dcId / 10) * 1000;
            // get begin of nodeId

            if (dcId > 10)
            {
                // From here on, dcId is 1 to 4 in both blocks.
                dcId -= 10;
            }

            // The controller gets 6 inputs only for exactly six rectifiers; any other count gets
            // 4.
            uint inputQt = 4;
            if (numberOfRect == 6)
            {
                inputQt = 6;
            }
            // Controller node id: dcId 12 gives 1000 + 100 + 2 = 1102.
            _monitoring1 = new EmulatedMcu0948(CompasGlobals, offset + 100 + dcId, numberOfRect, inputQt, mcuSpecificId, alternate);

            if (productRectifier == CompatibleProducts.RectCar0948Tn)
            {
                _rect850W = new Emulated850W[_rectQt];
                for (uint i = 0; i < _rectQt; i++)
                {
                    // Each dcId owns a slot of five ids: dcId 12 with rectId 0 and four rectifiers
                    // gives 1000 + 1 + (2 - 1) * 5 + i, that is 1006 to 1009.
                    _rect850W[i] = new Emulated850W(CompasGlobals, offset + 1 + rectId + i + ((dcId - 1) * 5));
                }
            }
            else if (productRectifier == CompatibleProducts.RectCar1048Tn1A)
            {
                _rect1000W = new Emulated1000W[_rectQt];
                for (uint i = 0; i < _rectQt; i++)
                {
                    _rect1000W[i] = new Emulated1000W(CompasGlobals, offset + 1 + rectId + i + ((dcId - 1) * 5), productRectifier, false);
                }
            }
            else if (productRectifier == CompatibleProducts.RectEcor1048Tn)
            {
                _rect1000W = new Emulated1000W[_rectQt];
                for (uint i = 0; i < _rectQt; i++)
                {
                    _rect1000W[i] = new Emulated1000W(CompasGlobals, offset + 1 + rectId + i + ((dcId - 1) * 5), productRectifier, false);
                }
            }
            else
            {
                // Any other rectifier product throws, after the controller node has already been
                // created.
                throw new global::System.Exception("Impossible configuration");
            }

            if (!noSam)
            {
                // Extension node id is offset + 110 + dcId, for example 1112 for dcId 12.
                _extensionTornenia1 = new EmulatedExtensionSam(CompasGlobals, offset + 110 + dcId) { NoGpiRefresh = noRefreshInputSam };
            }
            // Only stored here; RefreshEmulation applies it.
            _rs485Sam0948Config = rs485StringInSam0948;
        }


        /// <summary>
        /// Sets the load on the controller and on every rectifier without refreshing them; the next
        /// RefreshEmulation publishes the new values.
        /// </summary>
        public void UpdateDcload1(int load)
        {
            if (_monitoring1 != null)
            {
                _monitoring1.Dcload = load;
            }
            for (int i = 0; i < _rectQt; i++)
            {
                if (_rect850W != null && _rect850W[i] != null)
                {
                    _rect850W[i].Dcload = load;
                }
                if (_rect1000W != null && _rect1000W[i] != null)
                {
                    _rect1000W[i].Dcload = load;
                }
            }
        }

        /// <summary>
        /// One cycle: step 4 sends an access request to the extension, step 20 flags an AC failure
        /// and disables every rectifier, step 30 restores them, steps 35 and 40 raise the load to
        /// 70 and then 80, and step 49 resets the counter to 0 with load 67, so the sequence
        /// repeats every 49 calls.
        /// </summary>
        public override void RefreshEmulation()
        {
            // update load on this system
            _state += 1;
            if (_state == 0)
            {
                UpdateDcload1(67);
            }
            else if (_state == 4)
            {
                if (_extensionTornenia1 != null)
                {
                    _extensionTornenia1.EmulateAccessRequest(0xA6F140E8);
                }
            }
            else if (_state == 20)
            {
                if (_monitoring1 != null)
                {
                    _monitoring1.ACFailure = true;
                }
                for (int i = 0; i < _rectQt; i++)
                {
                    if (_rect850W != null && _rect850W[i] != null)
                    {
                        _rect850W[i].Enabled = false;
                    }
                    if (_rect1000W != null && _rect1000W[i] != null)
                    {
                        _rect1000W[i].Enabled = false;
                    }
                }
            }
            else if (_state == 30)
            {
                if (_monitoring1 != null)
                {
                    _monitoring1.ACFailure = false;
                }
                for (int i = 0; i < _rectQt; i++)
                {
                    if (_rect850W != null && _rect850W[i] != null)
                    {
                        _rect850W[i].Enabled = true;
                    }
                    if (_rect1000W != null && _rect1000W[i] != null)
                    {
                        _rect1000W[i].Enabled = true;
                    }
                }
            }
            else if (_state == 35)
            {
                UpdateDcload1(70);
            }
            else if (_state == 40)
            {
                UpdateDcload1(80);

            }
            else if (_state > 48)
            {
                _state = 0;
                UpdateDcload1(67);
            }

            // Nodes are refreshed after the step's changes, so a load or enable change shows up in
            // the same call.
            if (_monitoring1 != null)
            {
                _monitoring1.RefreshValues();
            }
            for (int i = 0; i < _rectQt; i++)
            {
                if (_rect850W != null && _rect850W[i] != null)
                {
                    _rect850W[i].RefreshValues();
                }
                if (_rect1000W != null && _rect1000W[i] != null)
                {
                    _rect1000W[i].RefreshValues();
                }
            }
            if (_extensionTornenia1 != null)
            {
                _extensionTornenia1.RefreshValues();

                // The string is forced only after the extension's own refresh; a null or empty
                // string just marks the work as done.
                if (!_isRs485SamConfigured)
                {
                    if (string.IsNullOrEmpty( _rs485Sam0948Config))
                    {
                        _isRs485SamConfigured = true;
                        return;
                    }
                    _extensionTornenia1.MyNode.ForceRs485Config(_rs485Sam0948Config);
                    _isRs485SamConfigured = true;
                }
            }
        }
    }
}
