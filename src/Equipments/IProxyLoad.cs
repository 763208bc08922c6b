namespace ZalmeMex.Equipments
{
    /// <summary>
    /// The proxy of a load (Load.ProxyLoad).
    /// </summary>
    public interface IProxyLoad
    {
    }
}
