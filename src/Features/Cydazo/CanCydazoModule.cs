/*
 * Represents one Cydazo rectifier found on the CAN bus; CydazoMgr creates it when a register frame
 * carries a serial it has not seen. It answers that frame with a login frame that sends the same
 * serial bytes back. It then decodes later status frames into five float entries. As a device it
 * lets the inventory place it under a DC system through TryToIntegrateInSite. Its index, chosen by
 * the manager, is both its key in the manager's id table and the rectifier number used in the
 * site.
 */
using System.Collections.Generic;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Inventory;
using ZalmeMex.Equipments;

namespace ZalmeMex.Features.Cydazo
{
    public class CanCydazoModule : IDevice, IManageMyIntegration
    {
        private CydazoMgr _cydazoMgr;
        public ulong Serial { get; private set; }
        /// <summary>
        /// Raw data bytes of the register frame that created the module; ProcessLogin sends them
        /// back unchanged as an 8-byte payload.
        /// </summary>
        public byte[] SerialBytes;

        public EntFloatR EntOutputVoltage;
        public EntFloatR EntInputVoltage;
        public EntFloatR EntOutputCurrent;
        public EntFloatR EntInputTemperature;
        public EntFloatR EntOutputTemperature;

        DeviceInfoGeneric _info;
        private Dictionary<string, IEntry> _entries;

        public CanCydazoModule(CydazoMgr cydazoMgr, ulong serial, uint id, byte[] serialBytes)
        {
            _entries = new Dictionary<string, IEntry>();
            
            _cydazoMgr = cydazoMgr;
            Serial = serial;

            // Index is the id picked by CydazoMgr, so the login frame, the status routing and the
            // site rectifier all use the same number.
            _info =new DeviceInfoGeneric();
            _info.Serial = Serial.ToString();
            _info.TypePrefix = "Cydazo";
            _info.Index = id;

            SerialBytes = serialBytes;

            EntOutputVoltage = new EntFloatR(this, "Vout", "F2");
            EntInputVoltage = new EntFloatR(this, "Vin", "F2");
            EntOutputCurrent = new EntFloatR(this, "Iout", "F2");
            EntInputTemperature = new EntFloatR(this, "Tin", "F2");
            EntOutputTemperature = new EntFloatR(this, "Tout", "F2");

        }

        public void ProcessLogin()
        {
            CanMsg m = CanMsg.CreateFactory();

             m.MsgType = CanMsg.MsgtypeExtended;
                // Message type 1, variant 2, with the module index in the data0 field; for index 3
                // the id is 83886080 + 16384 + 2048 + 12 = 83904524.
                m.Id = CydazoId.GetId(0,1,2, _info.Index);
                m.Data = SerialBytes;
                m.Length = 8;

            _cydazoMgr.SendCanMsg(m);
            _cydazoMgr.Logger.Notice("Registering Rect " + Serial + " : " + m);
        }

        public void ProcessStatus(CydazoId eid, CanMsg msg)
        {
            uint id = eid.Data0;

            // Byte layout read here: Data[0] is input temperature and Data[7] output temperature.
            // Data[1..2] is output current and Data[3..4] output voltage, both as little-endian
            // tenths. Data[5..6] is input voltage, taken as a whole number. For Data[3]=0x17 and
            // Data[4]=0x02 the voltage is 535 / 10 = 53.5.
            EntInputTemperature.Update(msg.Data[0]);

            int tout = ((msg.Data[4] << 8) + msg.Data[3]);
            EntOutputTemperature.Update(msg.Data[7]);

            EntOutputVoltage.Update(((msg.Data[4] << 8) + msg.Data[3]) / 10f);
            EntOutputCurrent.Update(((msg.Data[2] << 8) + msg.Data[1]) / 10f);
            EntInputVoltage.Update(((msg.Data[6] << 8) + msg.Data[5]));

            _cydazoMgr.Logger.Debug("Status (" + Serial + "): Status:" + id + "volt:" + tout + " msg:" + msg);
        }

        public DeviceInfo Info
        {
            get { return _info; }
        }

        public Dictionary<string, IEntry> Entries
        {
            get { return _entries; }
        }

        public List<LinkableElements> CollectionOfLinkable
        {
            get { return null; }
        }

        public void RefreshSlow()
        {

        }

        private Equipment _equipmentSimpleLink;
        public Equipment EquipmentSimpleLink
        {
            get { return _equipmentSimpleLink; }
            set { _equipmentSimpleLink = value;}
        }

        public bool IsAvailable { get { return true; } }

        public SomeEnum.DevStatus DevStatus { get { return SomeEnum.DevStatus.Ok; } }
        public bool EqualTo(IDevice idev)
        {
            return false;
        }

        public uint IdForSorting
        {
            // The cast keeps only the low 32 bits of the serial.
            get { return (uint)Serial; }
        }

        /// <summary>
        /// Creates DC system 1 if none exists, then gives the module to the first DC system whose
        /// Cydazo proxy accepts it; proxies of another type are skipped.
        /// </summary>
        public bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        {
            if (inventoryMgr.Site.EnergySystem1.DicoDcSystems.Count == 0)
                Equipments.DcSystem.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, inventoryMgr.Site.EnergySystem1, 1, 0);

            foreach (Equipments.DcSystem dc in inventoryMgr.Site.EnergySystem1.DicoDcSystems.Values)
            {
                ProxyDcSystemRectCydazo proxyDc;
                if (dc.Proxy == null)
                    proxyDc = ProxyDcSystemRectCydazo.BindWithDcSystem(dc);
                else
                    proxyDc = dc.Proxy as ProxyDcSystemRectCydazo;

                if (proxyDc != null && proxyDc.AddRectifierIfMatchesDefaultRules(this))
                    return true;
            }

            // Reached only when every DC system already has a proxy of another type, because the
            // Cydazo proxy accepts every module it is offered.
            return false;
        }

        public bool ManageRemoval()
        {
            return true;
        }

        public virtual LicInfo RequiredLicence()
        {
            return LicInfo.Basic;
        }
    }
}
