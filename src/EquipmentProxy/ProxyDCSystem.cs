using System.Collections.Generic;

using ZalmeMex.Configuration;
using ZalmeMex.Elements;
using ZalmeMex.ElementsServices;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Profiles;
using ZalmeMex.Protocol;
using ZalmeMex.Protocol.Protocol;
using ZalmeMex.Statistics;
using ZalmeMex.SystemUtilities;
using ZalmeMex.StringStuff;
using ZalmeMex.Resources;
using ZalmeMex.Protocol.Protocol.Message;
using ZalmeMex.Protocol.Protocol.Message.Policy;
using ZalmeMex.Monitoring.Alarms;
using ZalmeMex.PostApplicationEvent.EventDef;
using ZalmeMex.Storage;
using ZalmeMex.CommandRecordEF;
using ZalmeMex.StorageEFServices;
using ZalmeMex.ModbusTCP.ModbusServer;
using ZalmeMex.CAN.NetAPI;
using ZalmeMex.CAN.NetComInterface;
using ZalmeMex.CanOpen;
using ZalmeMex.Modbus.Data;
using ZalmeMex.InventoryManager;
using ZalmeMex.Monitoring.History;



namespace ZalmeMex.EquipmentProxy
{
    public class ProxyDCSystem :  ProxyEquipment
    {

        public Equipments.DCSystem MyDCSystem;


        /// <summary>
        /// Rectifier node ids span 1 to 100 inclusive by default, set in the constructor.
        /// </summary>
        public uint FirstRectNodeID;

        public uint LastRectNodeID;

        public virtual void UpdateModbusDatabase(DataStore aDataStore)
        {
        }

        /// <summary>
        /// The guard checks BindedEqu but reads MyDCSystem; both are the same object once the
        /// constructor has run.
        /// </summary>
        public List<VodEntry> ListVodDCSystem
        {
            get
            {
                if (this.BindedEqu != null)
                {
                    return this.MyDCSystem.ListVodDCSystem;
                }

                return null;
            }

        }

        /// <summary>
        /// The base constructor binds the equipment before MyDCSystem is assigned, so any code it
        /// runs sees MyDCSystem as null.
        /// </summary>
        public ProxyDCSystem(DCSystem dcsystem):base(dcsystem)
        {

            this.FirstRectNodeID = 1;
            this.LastRectNodeID = 100;

            MyDCSystem = dcsystem;

        }

        /// <summary>
        /// Throws when no DC system is bound, as there is no null guard.
        /// </summary>
        public Dictionary<uint, Rectifier> DicoOfRectifiers
        {
            get { return this.MyDCSystem.DicoOfRectifiers; }
        }

    }




    












}
