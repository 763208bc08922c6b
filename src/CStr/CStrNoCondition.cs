using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// Texts of the conditions. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrNoCondition
    {
        public readonly static StrPtr CondNone = StrPtr.New("Cond None");
    }
}
