/*
 * Digital-input selector that owns the input's boolean entry and also carries a counter entry,
 * which the base linking logic does not use.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class EntIoModeDi : EntIoMode<IEntryBool>
    {
        public EntUintDelegate EntCounter { get; private set; }

        public EntIoModeDi(IEntryBool entryDi, EntUintDelegate entCounter, CollectionOfIoMode<IEntryBool> mappingDictionary,
            DelOnChange onchange) : base(mappingDictionary, onchange)
        {
            Entry = entryDi;
            EntCounter = entCounter;
        }
    }
}
