/*
 * Binds an Inverter equipment to a T2S inverter module. The constructor hands the inverter to the
 * ProxyEquipment base. InitInverter stores the module and asks the bound equipment to rebuild its
 * tables. Each InitTable override empties one table of BindedEqu and lets the module fill it
 * again. Those overrides read invModule without a null check, so they need InitInverter to have
 * set it; only MyShortDescription copes with no module.
 */
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// A Proxy element that bind an Inverter equipment with data of the inverter module
    /// </summary>
    public class ProxyInverterT2S : ProxyEquipment
    {
        #region private members
        private Inverter inverter;
        private T2SInverterModule invModule;
        #endregion

        #region constructor
        public ProxyInverterT2S(Inverter Inverter)
            : base(Inverter)
        {
            inverter = Inverter;
            inverter.AutoRemoveIfAbsent = false;
        }
        #endregion
       
        #region init parameters
        public void InitInverter(T2SInverterModule InvModule)
        {
            invModule = InvModule;
            // The module is stored before InitTableAll runs, so any InitTable override reached
            // from there finds it.
            BindedEqu.InitTableAll();
        }
        #endregion

        public override string MyShortDescription()
        {
            // The serial is formatted with the shared culture; a serial of 1234 gives "SN1234",
            // and with no module the result is empty.
            if (invModule != null)
                return "SN" + invModule.OdLiveModule01ISerialNumber.Value.ToString(CompasStaticVars.TheCultureInfo);

            return "";
        }

        public override void InitTableDescription()
        {
            // Clearing before refilling means a repeated call does not leave duplicate entries.
            BindedEqu.TableDescription.Clear();
            invModule.AddToDescriptionTable(BindedEqu);
        }

        public override void InitTableAlarm()
        {
            BindedEqu.TableAlarm.Clear();
            invModule.AddToAlarmTable(BindedEqu);
        }

        public override void InitTableData()
        {
            BindedEqu.TableData.Clear();
            invModule.AddToDataTable(BindedEqu);
        }

        public override void InitTableConfig()
        {
            BindedEqu.TableConfig.Clear();
            invModule.AddToConfigTable(BindedEqu);
        }

        public override void InitTableControl()
        {
            BindedEqu.TableControl.Clear();
            invModule.AddToControlTable(BindedEqu);
        }
    }
}
