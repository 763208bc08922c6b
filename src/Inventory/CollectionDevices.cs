/*
 * Keyed list of devices looked up by Info.Key, with linear searches by parent and prefix, by
 * prefix and index, or by EqualTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Inventory
{
    public class CollectionDevices : KeyedCollection<string, IDevice>
    {
        protected override string GetKeyForItem(IDevice item)
        {
            // The key is read when an item is added, so Info.Key must be set and unique
            // beforehand; KeyedCollection throws ArgumentException on a duplicate.
            return item.Info.Key;
        }

        public void Sort()
        {
            // Sorts the backing list in place by key. Lookups by key still go through the internal
            // key dictionary.
            if (this.Items is List<IDevice> l)
                l.Sort((IDevice dev1, IDevice dev2) => { return dev1.Info.Key.CompareTo(dev2.Info.Key); });
        }

        public List<IDevice> List
        {
            // Null when the backing store is not a List<IDevice>.
            get { return this.Items as List<IDevice>; }
        }

        public List<IDevice> GetMyChildrenByTypePrefix(IDevice parentDevice, string typePrefix)
        {
            List<IDevice> l = new List<IDevice>();

            foreach (IDevice dev in this.Items)
            {
                if (dev.Info.ParentIndex == parentDevice.Info.Index && dev.Info.TypePrefix == typePrefix)
                {
                    l.Add(dev);
                }
            }

            return l;
        }

        public IDevice GetByKeyNullIfNotFound(string key)
        {
            // Does two lookups, Contains and then the indexer, and returns null instead of
            // throwing for an unknown key.
            if (this.Contains(key))
            {
                return this[key];
            }
            else
                return null;
        }


        public IDevice FindIDeviceAs(IDevice dev)
        {
            foreach (IDevice devi in this.Items)
            {
                if (devi.EqualTo(dev))
                {
                    return devi;
                }
            }
            return null;
        }

        public IDevice FindeIDevice(string prefix, uint Index)
        {
            foreach (IDevice dev in this.Items)
            {
                if (dev.Info.TypePrefix == prefix && dev.Info.Index == Index)
                {
                    return dev;
                }
            }
            return null;
        }




    }
}
