/*
 * Output selector that stores the relay's entry in the base Entry field, so a linked DoLk can hand
 * it to IoMgr.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class EntIoModeDo : EntIoMode<IEntryBoolWithWantedValue>
    {
        public EntIoModeDo(IEntryBoolWithWantedValue entryRelState, CollectionOfIoMode<IEntryBoolWithWantedValue> mappingDictionary,
            DelOnChange onchange) : base(mappingDictionary, onchange)
        {
            Entry = entryRelState;
        }
    }
}
