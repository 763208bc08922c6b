/*
 * Range-limited integer setting that registers itself under a key in a device's entry collection.
 * Any entry already stored under the same key is replaced. With a null device the entry is built
 * but not registered.
 */
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    public class EntIntCfK : EntIntCf,
                             IEntryK
    {
        public EntIntCfK(IDevice dev, string uid, int value, int min, int max) : base(value,
                                                                                      min,
                                                                                      max)
        {
            Key = InternalStr.New(uid);
            if (dev != null)
            {
                // Removing first lets a newer entry with the same uid take the place of the old
                // one instead of sitting beside it.
                if (dev.Entries.Contains(Key))
                {
                    dev.Entries.Remove(Key);
                }
            }

            if (dev != null)
            {
                dev.Entries.Add(this);
            }
        }

        public IStrPtr Key { get; set; }
    }
}
