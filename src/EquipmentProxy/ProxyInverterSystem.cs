/*
 * Wraps an inverter system as proxy equipment and defines two alarms that both read one shared
 * count of inverters in alarm: a minor alarm for exactly one and a major alarm for more than one.
 * The count is never set here, so derived code must keep it current.
 */
using ZalmeMex.Elements;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;


using ZalmeMex.Equipments;




namespace ZalmeMex.EquipmentProxy
{
    public class ProxyInverterSystem : ProxyEquipment
    {
        #region variables
        protected readonly InverterSystem MyInverterSystem;
        #endregion

        #region Constructor
        protected ProxyInverterSystem(InverterSystem invs) : base(invs)
        {
            BindedEqu = invs;
            // Kept as the typed InverterSystem alongside the base-typed BindedEqu.
            MyInverterSystem = invs;
        }
        #endregion Constructor

        #region Alarms + functions
        /// <summary>
        /// At zero, neither alarm condition holds.
        /// </summary>
        protected uint NumberInverterInAlarm;

        protected void BindAl01OneModuleFailure()
        {
            new ElementAlarm(BindedEqu, 1, CStrGeneric.OneConverterFailure, CStrGeneric.InverterSystem, null, SomeEnum.SeverityType.Minor, 0, IsOneInverterInAlarm, "One Inverter is in alarm. Check specific Inverter Alarm table.", 5);
        }

        protected void BindAl02MoreThanOneModuleFailure()
        {
            new ElementAlarm(BindedEqu, 2, CStrGeneric.MoreThanOneConverterFailure, CStrGeneric.InverterSystem, null, SomeEnum.SeverityType.Major, 0, AreMoreThanOneInvertersInAlarm, "More than one Inverter are in alarm", 10);
        }
        /// <summary>
        /// The conditions never overlap: a count of 1 raises only Al01, and a count of 3 raises
        /// only Al02.
        /// </summary>
        private bool IsOneInverterInAlarm()
        {
            return NumberInverterInAlarm == 1;
        }
        private bool AreMoreThanOneInvertersInAlarm()
        {
            return NumberInverterInAlarm > 1;
        }

        #endregion Alarms + functions


    }
}
