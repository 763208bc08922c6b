/*
 * Selector whose IEntryFloatR entry matches the voltage, temperature and current link collections
 * that IoMgr builds.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class EntIoModeFloatR : EntIoMode<IEntryFloatR>
    {
        public EntIoModeFloatR(IEntryFloatR entryCurrentMv, CollectionOfIoMode<IEntryFloatR> mappingDictionary, DelOnChange onchange) :
            base(mappingDictionary, onchange)
        {
            Entry = entryCurrentMv;
        }
    }
}
