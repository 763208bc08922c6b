using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    /// <summary>
    /// Provides the proxy class for Inview modules <see cref="GarderaConverter"/>
    /// </summary>
    public class ProxyConverterInview : ProxyEquipment
    {
        /// <summary>
        /// May be null; MyShortDescription allows for that, but the table initializers dereference
        /// it without a check.
        /// </summary>
        private readonly GarderaConverter _invModule;

        private ProxyConverterInview(Equipments.Converter inverter, GarderaConverter invModule)
            : base(inverter)
        {
            // Keeps the converter registered even when it is reported absent, so the proxy keeps a
            // live equipment to bind to.
            inverter.AutoRemoveIfAbsent = false;
            _invModule = invModule;
            // Fills all tables during construction, so _invModule must be assigned before this
            // call.
            BindedEqu.InitTableAll();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyConverterInview"/> class.
        /// </summary>
        /// <param name="conv">The converter.</param>
        /// <param name="garderaConv">Converter from inview.</param>
        public static ProxyConverterInview BindWithConverter(Equipments.Converter conv, GarderaConverter garderaConv)
        {
            return new ProxyConverterInview(conv, garderaConv);
        }

        /// <summary>
        /// Expresses changable description with details about this device.
        /// It typically shows serial number or other device specific.
        /// </summary>
        public override string MyShortDescription()
        {
            // Without a module there is no serial, so an empty description is returned rather than
            // "SN" alone.
            if (_invModule != null)
            {
                return "SN" + _invModule.Serial;
            }
            return "";
        }

        #region Entry table initialization

        /// <summary>
        /// Inizializza la TableDescription <see cref="ProxyEquipment.InitTableDescription" />
        /// </summary>
        public override void InitTableDescription()
        {
            // Each table is cleared before refilling so that repeated initialization does not
            // duplicate entries.
            BindedEqu.TableDescription.Clear();
            _invModule.AddToDescriptionTable(BindedEqu);
        }

        /// <summary>
        /// Inizializza la TableAlarm <see cref="ProxyEquipment.InitTableAlarm" />
        /// </summary>
        public override void InitTableAlarm()
        {
            BindedEqu.TableAlarm.Clear();
            _invModule.AddToAlarmTable(BindedEqu);
        }

        /// <summary>
        /// Initializes table <see cref="ProxyEquipment.InitTableData" />.
        /// </summary>
        public override void InitTableData()
        {
            BindedEqu.TableData.Clear();
            _invModule.AddToDataTable(BindedEqu);
        }

        /// <summary>
        /// Initializes the table configuration <see cref="ProxyEquipment.InitTableConfig" />.
        /// </summary>
        public override void InitTableConfig()
        {
            BindedEqu.TableConfig.Clear();
            _invModule.AddToConfigTable(BindedEqu);
        }

        /// <summary>
        /// Initializes the table control <see cref="ProxyEquipment.InitTableControl" />.
        /// </summary>
        public override void InitTableControl()
        {
            BindedEqu.TableControl.Clear();
            _invModule.AddToControlTable(BindedEqu);
        }

        #endregion
    }
}
