namespace ZalmeMex.CStr
{
    // Inside any namespace ZalmeMex.*, the name CStr finds this namespace before the class
    // ZalmeMex.Strings.CStr, so the callers' CStr.Gen.X, CStr.DcSyst.X ... look for the groups here.
    // Each class below is that group of ZalmeMex.Strings.CStr under the same name: its texts are
    // the same StrPtr fields, reached through the derived class. (Unit stays out: it would clash
    // with ZalmeMex.Elements.Unit where both namespaces are imported.)
    public class Gen : Strings.CStr.Gen { }
    public class DcSyst : Strings.CStr.DcSyst { }
    public class Sensact : Strings.CStr.Sensact { }
    public class Conv : Strings.CStr.Conv { }
    public class DcSystConv : Strings.CStr.DcSystConv { }
    public class _site : Strings.CStr._site { }
    public class _Remote : Strings.CStr._Remote { }
    public class _enum : Strings.CStr._enum { }
    public class Invert : Strings.CStr.Invert { }
    public class Rect : Strings.CStr.Rect { }
    public class Event : Strings.CStr.Event { }
    public class ESyst : Strings.CStr.ESyst { }
    public class Emulate : Strings.CStr.Emulate { }
    public class Specific : Strings.CStr.Specific { }
    public class DataTypes : Strings.CStr.DataTypes { }
    public class Batt : Strings.CStr.Batt { }
    public class Solar : Strings.CStr.Solar { }
    public class Cxc : Strings.CStr.Cxc { }
    public class Custom : Strings.CStr.Custom { }
    public class Emeter : Strings.CStr.Emeter { }
}
