/*
 * Proxy equipment for a DCSystemConverter; only subclasses can construct it.
 */
using ZalmeMex.Equipments;

namespace ZalmeMex.EquipmentProxy
{
    public class ProxyDcSystemConverter : ProxyEquipment
    {
        /// <summary>
        /// The same instance given to the base constructor, kept with its concrete type.
        /// </summary>
        protected readonly DCSystemConverter MyDcSystemConverter;

        protected ProxyDcSystemConverter(DCSystemConverter dcsystemConverter)
            : base(dcsystemConverter) => MyDcSystemConverter = dcsystemConverter;
    }
}
