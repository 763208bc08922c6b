/*
 * Emulates a CANopen MCU node with no hardware attached. The constructor creates a NodeMcu, seeds
 * its configuration objects and calls RefreshValues. RefreshValues derives rectifier counts,
 * currents, voltage and modes from Dcload, Batload, NumberOfRect and ACFailure, and sends the
 * alarm vector and dc modes through EmulatePdo2 and EmulatePdo1 as simulated received messages.
 * After changing those fields, call RefreshValues again so the node's values follow.
 */
using System.Collections.Generic;
using ZalmeMex.Can;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
	public class EmulatedMcu1X6: EmulatedNode
	{
		public NodeMcu MyNode;
		
		public int Dcload;

		public int Batload;
		
		public uint NumberOfRect;
		
		public bool ACFailure;
		
		public EmulatedMcu1X6(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id): base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
		{
			Dcload = 55;
			Batload = 10;//100% full

			NumberOfRect = 4;

			
			MyNode = new NodeMcu (this.CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));

			
			this.MyCanOpenNode = this.MyNode;
			
			//default set
			MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(Models.PellaNors.MCU_1X6);//ixdefen info
			
			// This is set before RefreshValues, which divides every current by this value and
			// copies it to CoVbus.
			MyNode.CoConfVbusFloat25.EmulValue(54);
			
			MyNode.CoDigitalInputs.EmulValue(0);
			MyNode.CoConfSoftSpecificId.EmulValue(1);
			
			//current first values
			RefreshValues();
		}


		public void RefreshValues()
		{
			MyNode.CoNumberRectMax.EmulValue(4);
			MyNode.CoNumberRectPresent.EmulValue(NumberOfRect);
			MyNode.CoNumberRectAbsent.EmulValue(4-NumberOfRect);

			if(ACFailure)
			{
				MyNode.CoNumberRectActive.EmulValue(0);
				MyNode.CoNumberRectAcFail.EmulValue(NumberOfRect);

				MyNode.CoIRectifiers.EmulValue(0);

				// With AC failed, the rectifiers give nothing and the battery carries the DC load,
				// so its current is negative: with Dcload 55, bus 54 and 4 rectifiers, -55 * 8.5 /
				// 54 * 4 ≈ -34.6.
				MyNode.CoIBat.EmulValue(- Dcload * 8.5f / MyNode.CoConfVbusFloat25.Value * NumberOfRect);

				MyNode.CoVbus.EmulValue(49);

				MyNode.CoAlarmStateVector.EmulValue(32);

				// EmulatePdo2 sends the alarm vector's current Value, so the vector is set first.
				EmulatePdo2(MyNode.CoAlarmStateVector.Value);
				
				MyNode.CodcMode.EmulValue(3);
				MyNode.CoPreviousDcMode.EmulValue(0);
				
				EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.CoPreviousDcMode.Value);
			}
			else
			{
				MyNode.CoNumberRectActive.EmulValue(NumberOfRect);
				MyNode.CoNumberRectAcFail.EmulValue(0);
				
				// The rectifiers carry the load plus the battery charge: (55 + 10) * 8.5 / 54 * 4
				// ≈ 40.9 with the constructor's values.
				MyNode.CoIRectifiers.EmulValue((Dcload+Batload) * 8.5f / MyNode.CoConfVbusFloat25.Value  * NumberOfRect);

				MyNode.CoIBat.EmulValue(Batload * 8.5f  / MyNode.CoConfVbusFloat25.Value * NumberOfRect);


				MyNode.CoVbus.EmulValue(MyNode.CoConfVbusFloat25.Value);
				
				MyNode.CoAlarmStateVector.EmulValue(0);
				
				EmulatePdo2(MyNode.CoAlarmStateVector.Value);

				
				MyNode.CodcMode.EmulValue(0);
				MyNode.CoPreviousDcMode.EmulValue(3);
				
				EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.CoPreviousDcMode.Value);
			}

			MyNode.CoNumberRectRemoteOff.EmulValue(0);
			MyNode.CoNumberRectDcFail.EmulValue(0);
			MyNode.CoNumberRectOvt.EmulValue(0);
			
			MyNode.CoMinutesSinceLastAcFailBegin.EmulValue(10);
			MyNode.CoMinutesSinceLastAcFailEnd.EmulValue(10);
			
			MyNode.CoBatteryTestState.EmulValue(0);
			MyNode.CoBatteryChargeCapacity.EmulValue(100);
			MyNode.CoCalculatedMinutesAutonomy.EmulValue(90);
			
			
			MyNode.CoActualBatteryCurrentIntegrationAs.EmulValue(200);
			MyNode.CoTempBat.EmulValue(25);


			// This builds a mask with one bit per present rectifier from bit 0 up, so 4 rectifiers
			// give 1+2+4+8 = 15. The same mask marks all of them AC-failed below.
			uint i1=0;
			for ( int i=0; i<NumberOfRect; i++) {
				i1+=(uint)(1<<i);
			}
			
			MyNode.CoRectPresent.EmulValue(i1);
			MyNode.CoRectDcFail.EmulValue(0);
			MyNode.CoRectOvt.EmulValue(0);

			if(ACFailure)
				MyNode.CoRectAcFail.EmulValue(i1);
			else
				MyNode.CoRectAcFail.EmulValue(0);

			MyNode.CoRectRemoteOff.EmulValue(0);
		}

		
		
		public void EmulatePdo1(byte value1, byte value2)
		{
			CanMsg cpdo=new CanMsg();
			// This is the CANopen identifier of the first transmit PDO, 0x180 plus the node id;
			// the message is queued as if received from the bus.
			cpdo.Id = 0x180 + nodeID; //last values buffered
			cpdo.Data[0] = value1;
			cpdo.Data[1] = value2;
			
			cpdo.Length = 2;
			
			_CANOpen.AddSimulatedReceivedMsg(cpdo);
		}
		
		
		public void EmulatePdo2(uint value)
		{
			CanMsg cpdo=new CanMsg();
			cpdo.Id = 0x280 + nodeID; //last values buffered
			
			// The value is split little-endian: 0x01020304 is sent as 04 03 02 01.
			cpdo.Data[0]=(byte)(value&0xFF);
			cpdo.Data[1]=(byte)((value>>8)&0xFF);
			cpdo.Data[2]=(byte)((value>>16)&0xFF);
			cpdo.Data[3]=(byte)((value>>24)&0xFF);
			
			
			cpdo.Length = 4;
			
			_CANOpen.AddSimulatedReceivedMsg(cpdo);
		}
	}
}
