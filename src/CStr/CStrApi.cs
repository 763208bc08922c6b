using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// Texts of the API: kept out of the translations, one new instance each. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrApi
    {
        public readonly static StrPtr Disabled = StrPtr.NewApi("Disabled");
        public readonly static StrPtr Empty = StrPtr.NewApi("");
        public readonly static StrPtr None = StrPtr.NewApi("None");
        public readonly static StrPtr Unknown = StrPtr.NewApi("Unknown");
    }
}
