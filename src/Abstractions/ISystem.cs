namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// A system (DC system, inverter system, energy meter) seen through its generic measures.
    /// </summary>
    public interface ISystem
    {
    }
}
