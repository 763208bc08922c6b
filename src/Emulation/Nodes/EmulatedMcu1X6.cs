using System.Collections.Generic;
using ZalmeMex.Can;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;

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

			
			// The node's CANopen model is created with default emulated device info for this id.
			MyNode = new NodeMcu (this.CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));

			
			this.MyCanOpenNode = this.MyNode;
			
			//default set
			MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(Models.PellaNors.MCU_1X6);//ixdefen info
			
			// The float voltage configured here also sets the bus voltage and the current
			// calculations in RefreshValues.
			MyNode.COConfVbusFloat25.EmulValue(54);
			
			MyNode.CODigitalInputs.EmulValue(0);
			MyNode.COConfSoftSpecificID.EmulValue(1);
			
			//current first values
			RefreshValues();
		}


		/// <summary>
		/// Rebuilds all emulated readings from Dcload, Batload, NumberOfRect and ACFailure. Call it
		/// after changing any of them.
		/// </summary>
		public void RefreshValues()
		{
			MyNode.CONumberRectMax.EmulValue(4);
			MyNode.CONumberRectPresent.EmulValue(NumberOfRect);
			// Assumes a maximum of 4 rectifiers, so NumberOfRect must not exceed 4.
			MyNode.CONumberRectAbsent.EmulValue(4-NumberOfRect);

			if(ACFailure)
			{
				MyNode.CONumberRectActive.EmulValue(0);
				MyNode.CONumberRectACFail.EmulValue(NumberOfRect);

				MyNode.COIrectifiers.EmulValue(0);

				// During AC failure the battery feeds the load, so its current is negative. For
				// example, -55*8.5/54*4 ≈ -34.6 A.
				MyNode.COIbat.EmulValue(- Dcload * 8.5f / MyNode.COConfVbusFloat25.Value * NumberOfRect);

				MyNode.COVbus.EmulValue(49);

				MyNode.COAlarmStateVector.EmulValue(32);

				// The alarm vector is also pushed as PDO2, so listeners see it as if the node had
				// sent it.
				EmulatePdo2(MyNode.COAlarmStateVector.Value);
				
				MyNode.CodcMode.EmulValue(3);
				MyNode.COPreviousDCMode.EmulValue(0);
				
				EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.COPreviousDCMode.Value);
			}
			else
			{
				MyNode.CONumberRectActive.EmulValue(NumberOfRect);
				MyNode.CONumberRectACFail.EmulValue(0);
				
				// The rectifiers supply both load and battery charging. For example,
				// (55+10)*8.5/54*4 ≈ 40.9 A.
				MyNode.COIrectifiers.EmulValue((Dcload+Batload) * 8.5f / MyNode.COConfVbusFloat25.Value  * NumberOfRect);

				MyNode.COIbat.EmulValue(Batload * 8.5f  / MyNode.COConfVbusFloat25.Value * NumberOfRect);


				MyNode.COVbus.EmulValue(MyNode.COConfVbusFloat25.Value);
				
				MyNode.COAlarmStateVector.EmulValue(0);
				
				EmulatePdo2(MyNode.COAlarmStateVector.Value);

				
				MyNode.CodcMode.EmulValue(0);
				MyNode.COPreviousDCMode.EmulValue(3);
				
				EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.COPreviousDCMode.Value);
			}

			MyNode.CONumberRectRemoteOff.EmulValue(0);
			MyNode.CONumberRectDCFail.EmulValue(0);
			MyNode.CONumberRectOvt.EmulValue(0);
			
			MyNode.COMinutesSinceLastACFailBegin.EmulValue(10);
			MyNode.COMinutesSinceLastACFailEnd.EmulValue(10);
			MyNode.COMinutesSinceLastBatteryTest.EmulValue(1000);
			
			MyNode.COBatteryTestState.EmulValue(0);
			MyNode.COBatteryPreviousTestState.EmulValue(0);
			MyNode.COBatteryChargeCapacity.EmulValue(100);
			MyNode.COCalculatedMinutesAutonomy.EmulValue(90);
			
			
			MyNode.COActualBatteryCurrentIntegrationAs.EmulValue(200);
			MyNode.COTempBat.EmulValue(25);


			// Builds a bitmask with one bit per present rectifier. For example, 4 rectifiers give
			// 0b1111, which is 15.
			uint i1=0;
			for ( int i=0; i<NumberOfRect; i++) {
				i1+=(uint)(1<<i);
			}
			
			MyNode.CORectPresent.EmulValue(i1);
			MyNode.CORectDCFail.EmulValue(0);
			MyNode.CORectOvt.EmulValue(0);

			if(ACFailure)
				MyNode.CORectACFail.EmulValue(i1);
			else
				MyNode.CORectACFail.EmulValue(0);

			MyNode.CORectRemoteOff.EmulValue(0);
		}

		
		
		public void EmulatePdo1(byte value1, byte value2)
		{
			CanMsg cpdo=new CanMsg();
			// PDO1 uses the CANopen base id 0x180 plus the node id and carries the DC mode and the
			// previous DC mode.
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
			
			// The 32-bit value is packed little-endian, low byte first, into a 4-byte PDO2.
			cpdo.Data[0]=(byte)(value&0xFF);
			cpdo.Data[1]=(byte)((value>>8)&0xFF);
			cpdo.Data[2]=(byte)((value>>16)&0xFF);
			cpdo.Data[3]=(byte)((value>>24)&0xFF);
			
			
			cpdo.Length = 4;
			
			_CANOpen.AddSimulatedReceivedMsg(cpdo);
		}
	}
}
