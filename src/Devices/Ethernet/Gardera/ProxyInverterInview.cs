/*
 * Exposes one converter module of the gateway as an inverter equipment and fills each of the
 * inverter's tables from that module. BindWithInverter is the only way to create it: the
 * constructor stores the module and builds all tables. Every InitTable method clears its table
 * before the module adds entries, so rebuilding does not duplicate them.
 */
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    public class ProxyInverterInview : ProxyEquipment
    {
        private GarderaConverter _invModule;

        private ProxyInverterInview(Inverter inverter, GarderaConverter invModule)
            : base(inverter)
        {
            inverter.AutoRemoveIfAbsent = false;

            // Must be assigned before InitTableAll, because every InitTable method below calls
            // into the module.
            _invModule = invModule;

            BindedEqu.InitTableAll();
        }

        public static ProxyInverterInview BindWithInverter(Inverter inverter, GarderaConverter invModule)
        {
            ProxyInverterInview proxyInverter = new ProxyInverterInview(inverter, invModule);

            return proxyInverter;
        }


        public override string MyShortDescription()
        {
            // Gives "SN" followed by the module serial, or an empty string when no module is held.
            if (_invModule!=null)
                return "SN" + _invModule.Serial;
            
            return "";
        }
        public override void InitTableDescription()
        {
            BindedEqu.TableDescription.Clear();

            _invModule.AddToDescriptionTable(BindedEqu);
        }

        public override void InitTableAlarm()
        {
            BindedEqu.TableAlarm.Clear();

            _invModule.AddToAlarmTable(BindedEqu);
        }

        public override void InitTableData()
        {
            BindedEqu.TableData.Clear();

            _invModule.AddToDataTable(BindedEqu);
        }

        public override void InitTableConfig()
        {
            BindedEqu.TableConfig.Clear();

            _invModule.AddToConfigTable(BindedEqu);
        }

        public override void InitTableControl()
        {
            BindedEqu.TableControl.Clear();

            _invModule.AddToControlTable(BindedEqu);
        }
    }
}
