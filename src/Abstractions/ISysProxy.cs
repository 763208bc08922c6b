namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// An equipment proxy that shows its system through the generic system abstractions.
    /// </summary>
    public interface ISysProxy
    {
        /// <summary>
        /// The system the proxy shows (its energy meter, DC system ...), which the site API writes as JSON.
        /// </summary>
        ISystem SystemInterface { get; }
    }
}
