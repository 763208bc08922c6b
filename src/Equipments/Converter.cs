/*
 * Represents a converter placed under a DC system converter in the equipment tree and binds it to
 * CAN converter nodes. An instance comes from the device inventory when one already exists there;
 * otherwise it is built under a DCSystemConverter parent. Device notifications then link a
 * matching node through a lazily built ProxyConverterCordex, or mark the converter absent.
 */
using System;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    public partial class Converter : Equipment
    {
        public Converter(uint anID, DCSystemConverter dcSystemConverter, uint equUid)
            : base(dcSystemConverter, EquStdInfo.InfoConverter, anID, equUid)
        {
            MyDCSystemConverter = dcSystemConverter;
        }

        private ProxyConverterCordex _proxyConverterCordex;
        public DCSystemConverter MyDCSystemConverter;

        public ProxyConverterCordex ProxyConverterCordex
        {
            get
            {
                // Built on first read and kept, so every caller shares one proxy tied to this
                // converter.
                if (_proxyConverterCordex == null)
                {
                    _proxyConverterCordex = new ProxyConverterCordex(this);
                }
                return _proxyConverterCordex;
            }
        }

        public static Converter CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {

            //generic function
            Converter res = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoConverter, anID, equUid) as Converter;

            //in case it does not exist in the inventory
            if (res == null)
            {
                // A new converter is made only under a DCSystemConverter parent; any other parent
                // yields null.
                DCSystemConverter dc = parent as DCSystemConverter;
                if (dc != null)
                {
                    res = new Converter(anID, dc, equUid);
                }
            }

            if (res != null && res.Info.Index == 0)
            {
                GC.KeepAlive(res);
            }

            return res;
        }

        public override bool NotifyNewIDevice(IDevice devNew)
        {
            // Only NodeConverterCordex devices are handled: such a device is linked and true is
            // returned, while any other device type returns false.
            NodeConverterCordex ccn = devNew as NodeConverterCordex;

            if (ccn != null)
            {
                ProxyConverterCordex.LinkWithCANNodeConverter(ccn);
                return true;
            }

            return false;
        }

        public override bool NotifyRemovalOfIDevice(IDevice devNew)
        {
            NodeConverterCordex ccn = devNew as NodeConverterCordex;

            if (ccn != null)
            {
                // Removal only sets Present to false; the proxy is kept.
                Present = false;
                return true;
            }

            return false;
        }
    }
}
