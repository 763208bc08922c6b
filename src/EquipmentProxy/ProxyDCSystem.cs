using System.Collections.Generic;

using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen;
using ZalmeMex.Modbus.Data;
using ZalmeMex.Features.CanOpen.OdEntries;



namespace ZalmeMex.EquipmentProxy
{
    public class ProxyDcSystem :  ProxyEquipment
    {

        public Equipments.DcSystem MyDcSystem;

        /// <summary>
        /// The configuration model of the DC system; the controller-specific subclasses set it.
        /// </summary>
        public Models.DcSystemModel DcSysModel;


        /// <summary>
        /// Rectifier node ids span 1 to 100 inclusive by default, set in the constructor.
        /// </summary>
        public uint FirstRectNodeID;

        public uint LastRectNodeID;

        public virtual void UpdateModbusDatabase(DataStore aDataStore)
        {
        }

        /// <summary>
        /// The guard checks BindedEqu but reads MyDcSystem; both are the same object once the
        /// constructor has run.
        /// </summary>
        public List<VodEntry> ListVodDcSystem
        {
            get
            {
                if (this.BindedEqu != null)
                {
                    return this.MyDcSystem.ListVodDCSystem;
                }

                return null;
            }

        }

        /// <summary>
        /// The base constructor binds the equipment before MyDcSystem is assigned, so any code it
        /// runs sees MyDcSystem as null.
        /// </summary>
        public ProxyDcSystem(DcSystem dcsystem):base(dcsystem)
        {

            this.FirstRectNodeID = 1;
            this.LastRectNodeID = 100;

            MyDcSystem = dcsystem;

        }

        /// <summary>
        /// Throws when no DC system is bound, as there is no null guard.
        /// </summary>
        public Dictionary<uint, Rectifier> DicoOfRectifiers
        {
            get { return this.MyDcSystem.DicoOfRectifiers; }
        }

    }




    












}
