/*
 * Selector for an IEntryFloat entry, stored in the base Entry field when the selector is built.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class EntIoModeFloat : EntIoMode<IEntryFloat>
    {
        public EntIoModeFloat(IEntryFloat entryCurrentMv, CollectionOfIoMode<IEntryFloat> mappingDictionary, DelOnChange onchange) :
            base(mappingDictionary, onchange)
        {
            Entry = entryCurrentMv;
        }
    }
}
