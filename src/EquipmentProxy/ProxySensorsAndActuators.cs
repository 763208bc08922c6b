using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.EquipmentProxy
{
    public class ProxySensorsAndActuators : ProxyEquipment
    {
        public bool KeepAlive;
        public IDevice MyExtNode;
        public SensorsAndActuators MySensorsAndActuators;

        /// <summary>
        /// Each link marks the equipment present and logs a major cold-start event, even if a node
        /// was already linked.
        /// </summary>
        public void LinkWithNode(CanOpenNode node)
        {
            BindedEqu.InitTableAll();
            MyExtNode = node;
            MyExtNode.EquipmentSimpleLink = BindedEqu;
            node.AutoCreateEquipmentTables(BindedEqu);
            BindedEqu.Present = true;
            BindedEqu.AddEvent(new ElementEvent(BindedEqu.GetUniqueEventId(), "Sensors And Actuators started", SomeEnum.SeverityType.Major, SomeEnum.EventType.ColdStart));

        }

        /// <summary>
        /// Links an RS485 device: its elements are made on its own collection (CreateTables), linked with the
        /// equipment, which is marked present, as a CAN node is.
        /// </summary>
        public void LinkWithNode(ZalmeMex.Features.SerialBus.SerialDevice node)
        {
            BindedEqu.InitTableAll();
            MyExtNode = node;
            node.LinkWithEquipment(BindedEqu);
            node.CreateTables();
            BindedEqu.Present = true;
            BindedEqu.AddEvent(new ElementEvent(BindedEqu.GetUniqueEventId(), "Sensors And Actuators started", SomeEnum.SeverityType.Major, SomeEnum.EventType.ColdStart));
        }

        /// <summary>
        /// Links the 1-Wire controller: the tables of the modules it has found are made now, those of the modules it
        /// finds later when it finds them (OneWireController.RefreshData).
        /// </summary>
        public void LinkWithOneWireController(ZalmeMex.OneWire.OneWireController controller)
        {
            BindedEqu.InitTableAll();
            MyExtNode = controller;
            MyExtNode.EquipmentSimpleLink = BindedEqu;
            controller.AutoCreateSensorsAndActuatorsTables(BindedEqu);
            BindedEqu.Present = true;
        }

        /// <summary>
        /// Makes the proxy of the sensors and actuators equipment (the constructor links both ways);
        /// the device then links itself to it (LinkWithNode).
        /// </summary>
        public static ProxySensorsAndActuators BindWithSensorsAndActuators(SensorsAndActuators saa)
        {
            return new ProxySensorsAndActuators(saa);
        }

        public ProxySensorsAndActuators(SensorsAndActuators saa) :base (saa)
        {

            MySensorsAndActuators = saa;
            MySensorsAndActuators.ProxySA = this;
            MySensorsAndActuators.AutoRemoveIfAbsent = true;
        }

        public override void InitTableDescription()
        {
            TableDescription.Clear();
            BindedEqu.AddStandardEquipmentDescriptionReference(11, 12);
        }
        public override void InitTableAlarm()
        {
            TableAlarm.Clear();

        }

        public override void InitTableData()
        {
            TableData.Clear();
        }

        public override void InitTableConfig()
        {
            TableConfig.Clear();
            BindedEqu.AddStandardEquipmentConfig();
        }

        public override void InitTableControl()
        {
            TableControl.Clear();
            BindedEqu.AddStandardEquipmentControl();
        }

        public override void RefreshSlow()
        {

            // With no linked node, Present keeps its last value.
            if (MyExtNode != null)
            {
                MyExtNode.RefreshSlow();
                // Presence is decided after the node's own slow refresh, so it reflects
                // availability from that refresh.
                if (MyExtNode.IsAvailable == false)
                {
                    BindedEqu.Present = false;
                    return;
                }
                BindedEqu.Present = true;
            }
        }

    }


}
