using System;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.ExpressionEvaluation;


namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Proxy bound to an Equipment. It exposes the tables of the bound equipment
    /// and the virtual methods that concrete proxies override to fill them.
    /// </summary>
    public class ProxyEquipment
    {


        public virtual void RefreshSlow()
        {
        }



        /// <summary>
        /// This function fills using the virtual methods the logical
        /// table of data We have
        /// </summary>
        public virtual void InitTableDescription()
        {
            return;
        }

        /// <summary>
        /// This function fills using the virtual methods the logical
        /// table of Alarms
        /// </summary>
        public virtual void InitTableAlarm()
        {
        }

        /// <summary>
        /// This function fills using the virtual methods the logical
        /// table of Data
        /// </summary>
        public virtual void InitTableData()
        {
            return;
        }

        /// <summary>
        /// This function fills using the virtual methods the logical
        /// table of Config
        /// </summary>
        public virtual void InitTableConfig()
        {
        }

        /// <summary>
        /// This function fills using the virtual methods the logical
        /// table of Control
        /// </summary>
        public virtual void InitTableControl()
        {
            return;
        }

        /// <summary>
        /// The reference text of the equipment, read by the site API and the JSON export; an empty
        /// or null result means none. By default the customer reference of the bound equipment;
        /// proxies that keep the reference in an entry of their own override it.
        /// </summary>
        public virtual string DescriptionReference()
        {
            return (this.BindedEqu == null) ? null : this.BindedEqu.CustomerReference;
        }

        /// <summary>
        /// The serial number of the device behind the equipment, read by the site API; empty when
        /// none is known (proxies that know their device's serial override it).
        /// </summary>
        public virtual string DescriptionSerialNumber()
        {
            return "";
        }

        /// <summary>
        /// The AC phase, AC group, DC line and view model of the equipment, read by the site API beside
        /// the serial number; empty when none is known (no proxy of this version knows them).
        /// </summary>
        public virtual string DescriptionPhase()
        {
            return "";
        }

        public virtual string DescriptionAcGroup()
        {
            return "";
        }

        public virtual string DescriptionDcLine()
        {
            return "";
        }

        public virtual string DescriptionViewModel()
        {
            return "";
        }

        /// <summary>
        /// This function returns the short description of the equipment
        /// </summary>
        public virtual string MyShortDescription()
        {

            // A null binding, an empty reference and the literal "undefined" all give an empty
            // string, so callers never see null here.
            if ((this.BindedEqu == null) || (String.IsNullOrEmpty(this.BindedEqu.CustomerReference)))
            {

                return "";
            }
            else
            {
                if (this.BindedEqu.CustomerReference == "undefined")
                {

                    return "";
                }
            }

            return this.BindedEqu.CustomerReference;

        }

        /// <summary>
        /// Each table getter returns null while no equipment is bound, so callers must check before
        /// iterating.
        /// </summary>
        public CollectionOfElements<ElementDescription> TableDescription
        {
            get
            {
                if (this.BindedEqu != null)
                {
                    return this.BindedEqu.TableDescription;
                }

                return null;
            }

        }
        public CollectionOfElements<ElementAlarm> TableAlarm
        {
            get
            {
                if (this.BindedEqu != null)
                {
                    return this.BindedEqu.TableAlarm;
                }

                return null;
            }
        }
        public CollectionOfElements<ElementData> TableData
        {
            get
            {
                if (this.BindedEqu != null)
                {
                    return this.BindedEqu.TableData;
                }

                return null;
            }
        }
        /// <summary>
        /// Unlike the other table getters this one has no null guard and throws when no equipment
        /// is bound.
        /// </summary>
        public List<ZalmeMex.Elements.ElementDataRecord> TableDataRecords
        {
            get { return this.BindedEqu.TableDataRecords; }
        }


        public CollectionOfElements<ElementEvent> TableEvent
        {
            get
            {
                if (this.BindedEqu != null)
                {
                    return this.BindedEqu.TableEvent;
                }

                return null;
            }
        }

        public CollectionOfElements<ElementConfig> TableConfig
        {
            get
            {
                if (this.BindedEqu != null)
                {
                    return this.BindedEqu.TableConfig;
                }

                return null;
            }

        }

        public CollectionOfElements<ElementControl> TableControl
        {
            get
            {
                if (this.BindedEqu != null)
                {
                    return this.BindedEqu.TableControl;
                }

                return null;
            }
        }

        /// <summary>
        /// Only true is accepted; false is reported as a bad argument and nothing is changed.
        /// </summary>
        public static SomeEnum.SetValueCode TrySet(bool value)
        {
            if (!value)
            {
                return SomeEnum.SetValueCode.BadArgument;

            }
            else
            {
                return SomeEnum.SetValueCode.Ok;

            }
           
        }

        public SomeEnum.SetValueCode PrepareExpressionEval(ref ExpressionEval anExpr,
            string expression)
        {
            return this.BindedEqu.PrepareExpressionEval(ref anExpr,
                expression);
        }

        private Equipments.Equipment boundEquipment;
        public ZalmeMex.Equipments.Equipment BindedEqu
        {
            get { return boundEquipment; }
            set { boundEquipment = value; }            
        }
        /// <summary>
        /// The constructor dereferences equ, so it must not be null, and it registers this proxy on
        /// the equipment, replacing any proxy set earlier.
        /// </summary>
        public ProxyEquipment(Equipments.Equipment equ)
        {

            this.BindedEqu = equ;
            // Globals are copied from the equipment at construction; a later change to the
            // equipment's globals is not seen here.
            this.CompasMonitoringGlobals = equ.CompasMonitoringGlobals;
            equ.Proxy = this;

           
        }

        Monitoring.CompasGlobals monitoringGlobals;

        public Monitoring.CompasGlobals CompasMonitoringGlobals
        {
            get
            {
                return monitoringGlobals;
            }
            set
            {
                monitoringGlobals = value;
            }
        }

        /// <summary>
        /// The globals under the name the newer proxies use (CompasGlobals.LogMgr, .NetworkConfig ...).
        /// </summary>
        public Monitoring.CompasGlobals CompasGlobals
        {
            get { return monitoringGlobals; }
        }




    }








}
