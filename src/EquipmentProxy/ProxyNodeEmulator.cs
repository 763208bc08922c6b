/*
 * Proxy for the node-emulator equipment that shows the CAN node emulation of the first CAN channel
 * as tables of the equipment. The constructor binds the equipment through the base class, then has
 * it build its tables. A control removes an emulated node named by a "driver:node" text, and one
 * config entry per emulated node reads or sets whether that node is enabled.
 */
using System;
using ZalmeMex.Emulation;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;


namespace ZalmeMex.EquipmentProxy
{
    public class ProxyNodeEmulator : ProxyEquipment
    {

       

        EquipmentNodeEmulator EquNodeEmulator;



        public ProxyNodeEmulator(EquipmentNodeEmulator enode)
            : base(enode)
        {

            EquNodeEmulator = enode;
            // Runs after the base constructor has already set the equipment's Proxy to this
            // object.
            EquNodeEmulator.InitTableAll();

        }



        public override void RefreshSlow()
        {
            // Set on every slow refresh with no check, so the equipment reads as present after
            // each refresh.
            this.BindedEqu.Present = true;
        }
       
        
       
        


        public override void InitTableControl()
        {    
            
            
                new ElementControl(this.BindedEqu, 1, "Remove Node (CANDriverID:NodeID)", "General", "", new ElementControl.AFunction((value) =>
                    {
                        string[] parsed = value.Split(':');                       
                        // Text after a second colon is ignored, e.g. "3:5:9" removes node 5 on
                        // driver 3.
                        if (parsed.Length < 2)
                        {return SomeEnum.SetValueCode.InvalidData;}
                        uint cANDriverID = 0;
                        uint nodeID = 0;
                        if (!SomeFunctions.TryParseAndWriteUInt(parsed[0], ref cANDriverID, 0, 127))
                        {return SomeEnum.SetValueCode.InvalidData;}
                        // The driver ID is given the bounds 0 and 127 and the node ID 1 and 127;
                        // any part that fails gives InvalidData.
                        if (!SomeFunctions.TryParseAndWriteUInt(parsed[1], ref nodeID, 1, 127))
                        {return SomeEnum.SetValueCode.InvalidData;}

                   ListOfNodesKey nodekey = new ListOfNodesKey(cANDriverID, nodeID);
                   // Only channel 0 is searched; a key it does not hold gives InvalidData.
                   if (this.CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.RemoveCanNodeFromEmulation(nodekey))
                   {return SomeEnum.SetValueCode.CommandExecuted;}                   
                   return SomeEnum.SetValueCode.InvalidData;

                 }), "", true, new ElementControl.GetArgument(delegate() { return "0:1"; }));

           
            
        }

        public override void InitTableConfig()
        {
            // IDs start at 10 and rise by one per node in the order the dictionary yields them, so
            // three nodes get 10, 11 and 12; nodes added later get no entry unless this runs
            // again.
            uint id = 10;


                        foreach (EmulatedNode node in CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes.Values)
                        {

                            // Copied into locals so the getter and setter below keep the key of
                            // this node.
                            uint nodeID = node.nodeID;
                            uint CANDriverID = node.CANDriverID;
                            new ElementConfig(this.BindedEqu, (id++), "Enable Emulated Node " + node.CANDriverID + ":" + node.nodeID + " - " + node.MyCanOpenNode.ProductName, "Enable-Disable Nodes", "", SomeEnum.Unit.None,
                            () =>
                            {
                                return this.CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.IsEnabled(new ListOfNodesKey(CANDriverID, nodeID)).ToString(CompasStaticVars.TheCultureInfo);
                            },
                             delegate(string value)
                            {
                                bool parseToSet = true;
                                // A text that does not parse gives InvalidData, and so does a key
                                // the emulation refuses.
                                if (SomeFunctions.TryParseAndWriteBoolean(value, ref parseToSet))
                                {

                                    if (this.CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.SetEnableTo(new ListOfNodesKey(CANDriverID, nodeID),parseToSet))
                                    {
                                        return SomeEnum.SetValueCode.CommandExecuted;
                                    }

                                    return SomeEnum.SetValueCode.InvalidData;
                                   

                                }
                                else
                                {
                                    return SomeEnum.SetValueCode.InvalidData;
                                }

                            }, "True/False value defining if emulated node is enabled or not", "True/False");
                        }
                    

            
            
        }

        



    }
}
