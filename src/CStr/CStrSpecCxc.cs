using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// Texts of the Cxc specific equipment. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrSpecCxc
    {
        public readonly static StrPtr CxcSiteIsNowMonitored = StrPtr.New("Cxc Site Is Now Monitored");
        public readonly static StrPtr CxcSystemIsNowMonitored = StrPtr.New("Cxc System Is Now Monitored");
    }
}
