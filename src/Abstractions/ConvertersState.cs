using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The numbers of converters in state ok, missing, off and error; each entry is given by the
    /// system that counts them.
    /// </summary>
    public class ConvertersState : IConvertersState
    {
        public IEntryUInt StateOk { get; set; }

        public IEntryUInt StateMissing { get; set; }

        public IEntryUInt StateOff { get; set; }

        public IEntryUInt StateError { get; set; }
    }
}
