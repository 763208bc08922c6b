/*
 * Turns each call into a request message and hands it to the transport's UnicastMessage with the
 * response type it expects. Reads return the response's data as arrays. Coil and input reads share
 * ReadDiscretes, and the two register reads share ReadRegisters; each pair differs only in the
 * function code passed. Multiple writes check their length before anything is sent.
 */
using System;
using ZalmeMex.Modbus.Data;
using ZalmeMex.Modbus.IO;
using ZalmeMex.Modbus.Message;

namespace ZalmeMex.Modbus.Device
{
    /// <summary>
    /// Sends requests to slaves and returns their data.
    /// </summary>
    public abstract class ModbusMaster : ModbusDevice
    {
        internal ModbusMaster(ModbusTransport transport) : base(transport)
        {
        }

        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadDiscretes(Modbus.ReadCoils, slaveAddress, startAddress, numberOfPoints);
        }

        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadDiscretes(Modbus.ReadInputs, slaveAddress, startAddress, numberOfPoints);
        }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(Modbus.ReadHoldingRegisters, slaveAddress, startAddress, numberOfPoints);
        }

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(Modbus.ReadInputRegisters, slaveAddress, startAddress, numberOfPoints);
        }

        public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value)
        {
            // The same message type is given as the expected response type.
            var request = new WriteSingleCoilRequestResponse(slaveAddress, coilAddress, value);
            Transport.UnicastMessage<WriteSingleCoilRequestResponse>(request);
        }

        public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
        {
            var request = new WriteSingleRegisterRequestResponse(slaveAddress, registerAddress, value);
            Transport.UnicastMessage<WriteSingleRegisterRequestResponse>(request);
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            // Null, empty or longer than Modbus.MaximumRegisterRequestResponseSize throws
            // ArgumentException, and nothing is sent.
            if (data == null || data.Length == 0 || data.Length > Modbus.MaximumRegisterRequestResponseSize)
            {
                throw new ArgumentException("From 1 to " + Modbus.MaximumRegisterRequestResponseSize + " registers.", "data");
            }
            // Cloning the array keeps later changes by the caller out of the request.
            var request = new WriteMultipleRegistersRequest(slaveAddress, startAddress, new RegisterCollection((ushort[])data.Clone()));
            Transport.UnicastMessage<WriteMultipleRegistersResponse>(request);
        }

        public void WriteMultipleCoils(byte slaveAddress, ushort startAddress, bool[] data)
        {
            if (data == null || data.Length == 0 || data.Length > Modbus.MaximumDiscreteRequestResponseSize)
            {
                throw new ArgumentException("From 1 to " + Modbus.MaximumDiscreteRequestResponseSize + " coils.", "data");
            }
            // The bool array is cloned for the same reason as in WriteMultipleRegisters.
            var request = new WriteMultipleCoilsRequest(slaveAddress, startAddress, new DiscreteCollection((bool[])data.Clone()));
            Transport.UnicastMessage<WriteMultipleCoilsResponse>(request);
        }

        private bool[] ReadDiscretes(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            var request = new ReadCoilsInputsRequest(functionCode, slaveAddress, startAddress, numberOfPoints);
            ReadCoilsInputsResponse response = Transport.UnicastMessage<ReadCoilsInputsResponse>(request);
            // The result is sized by the points asked for, not by the response. When discretes
            // come in whole bytes, as DiscreteCollection's byte constructor unpacks them, 10 coils
            // come back as 16 bits and only the first 10 are copied.
            var result = new bool[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                result[i] = response.Data[i];
            }
            return result;
        }

        private ushort[] ReadRegisters(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            // The function code picks holding or input registers; the rest of the request is the
            // same for both.
            var request = new ReadHoldingInputRegistersRequest(functionCode, slaveAddress, startAddress, numberOfPoints);
            ReadHoldingInputRegistersResponse response = Transport.UnicastMessage<ReadHoldingInputRegistersResponse>(request);
            // Unlike ReadDiscretes, this sizes the result by the registers the response carries,
            // not by numberOfPoints.
            var result = new ushort[response.Data.Count];
            response.Data.CopyTo(result, 0);
            return result;
        }
    }
}
