using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// Texts of the messages. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrMessage
    {
        public readonly static StrPtr Floating = StrPtr.New("Floating");
    }
}
