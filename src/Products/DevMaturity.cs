namespace ZalmeMex.Products
{
    /// <summary>
    /// How far a feature has come: a code and the name shown in the feature lists.
    /// </summary>
    public class DevMaturity
    {
        public static readonly DevMaturity Prototype = new DevMaturity("PROTO", "Prototype");

        public readonly string Code;
        public readonly string Name;

        public DevMaturity(string code, string name)
        {
            Code = code;
            Name = name;
        }
    }
}
