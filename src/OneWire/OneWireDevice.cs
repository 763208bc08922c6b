/*
 * Models one 1-Wire device by its 8-byte address and keeps its readings in `Datas`, keyed by the
 * shared T and H keys. The constructor prepares empty readings according to the family byte.
 * `RefreshDatas` talks to the device through the adapter the controller passes in, and stores only
 * values whose CRC checks out.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Monitoring;
using ZalmeMex.OneWire.DalSemi.Adapter;
using ZalmeMex.OneWire.DalSemi.Utils;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.OneWire
{
    public class OneWireDevice
    {
        DateTime _lastCommunication = new DateTime(0);
        public void ResetLastCommunication()
        {
            _lastCommunication = CompasStaticVars.CachedNow; 
        }

        /// <summary>
        /// Copies the address only when it is exactly 8 bytes; otherwise `Address` stays null.
        /// Family 0x28 gets a NaN T reading, 0x26 gets NaN T and H readings, and other families get
        /// none.
        /// </summary>
        public OneWireDevice(byte[] address)
        {
            if (address != null && address.Length == 8)
            {
                Address = new byte[8];
                Array.Copy(address, Address, 8);
                if (Address[0] == 0x28) //DS18B20
                {
                    UpdateOrCreateData(T, float.NaN);
                }
                else if (Address[0] == 0x26) //DS2438
                {
                    UpdateOrCreateData(T, float.NaN);
                    UpdateOrCreateData(H, float.NaN);
                }
            }
        }
        public string IdentifierString
        {
            get
            {
                return OneWireController.Print1WireHexAddress(Address);
            }
        }
        /// <summary>
        /// Creates the entry on first use and afterwards overwrites its value, which also updates
        /// its timestamp.
        /// </summary>
        public void UpdateOrCreateData(IStrPtr key, float val)
        {
            OneWireData dt;
            if (!Datas.ContainsKey(key))
            {
                dt = new OneWireData(key);
                Datas.Add(dt.Key, dt);
            }
            else
                dt = Datas[key];
            dt.Value = val;
        }
        /// <summary>
        /// Static keys shared by every device, so all readings of a kind use the same key instance.
        /// </summary>
        public static InternalStr T = InternalStr.New("T");
        public static InternalStr H = InternalStr.New("H");
        public byte[] Address;
        public Dictionary<IStrPtr, OneWireData> Datas = new Dictionary<IStrPtr, OneWireData>();
        /// <summary>
        /// Must run while the caller holds the adapter exclusively; `ReadDatas` does this. Devices
        /// of any other family are selected but not read.
        /// </summary>
        public void RefreshDatas(PortAdapter adapter, CompasGlobals compasGlobals)
        {
            adapter.SelectDevice(Address, 0); // No INS on LAN with TINI
            if (Address[0] == 0x28)
            {
                adapter.PutByte(0xBE);
                var buffer = new byte[9];
                adapter.GetBlock(buffer, 9);

                // DS18B20 scratchpad bytes 0 and 1 are a signed value in 1/16 °C steps. For
                // example 0x0191 = 401 gives 25.0625, rounded to 25.06. A scratchpad whose CRC
                // does not check out is skipped quietly.
                uint crc = CRC8.Compute(buffer, 0, 9);
                if (crc == 0)
                {
                    Int16 raw = (Int16)((buffer[1] << 8) + buffer[0]);
                    double celsius = raw * 0.0625;
                    celsius = Math.Round(celsius, 2);
                    UpdateOrCreateData(T, Convert.ToSingle(celsius));
                }
            }
            else if (Address[0] == 0x26)
            {
                // Sends two bytes and reads the reply in place, then resets and reselects. Next it
                // sends two command bytes followed by nine 0xFF bytes, which the device overwrites
                // with its nine register and CRC bytes.
                byte[] buffer = new byte[11];
                buffer[0] = 0xB8;
                buffer[1] = 0x00;
                adapter.DataBlock(buffer, 0, 2);	//read control register
                adapter.Reset(); // No INS on LAN with TINI
                adapter.SelectDevice(Address, 0); // No INS on LAN with TINI
                buffer[0] = 0xBE;
                buffer[1] = 0x00;
                for (int i = 2; i < 11; i++)
                    buffer[i] = 0xFF;
                adapter.DataBlock(buffer, 0, 11);	//read registers and CRC
                uint crc = CRC8.Compute(buffer, 2, 9);
                if (crc == 0)
                {
                    var subBuffer = new byte[8];
                    Array.Copy(buffer, 2, subBuffer, 0, 8);

                    // Bytes 1 (low) and 2 (high) form a signed 16-bit value, shifted right by 3
                    // and scaled by 0.03125. For example, high 0x19 and low 0x00 give 6400 >> 3 =
                    // 800, which is 25.0.
                    double celsius = ((short)(subBuffer[2] << 8 | subBuffer[1] & 255) >> 3) * 0.03125;
                    celsius = Math.Round(celsius, 2);
                    var tempfloat = Convert.ToSingle(celsius);
                    var rawhumidity = ((subBuffer[4] * 256) + subBuffer[3]);
                    // For example, a raw value of 250 gives (2.5 - 0.958) / 0.0307 = 50.228, which
                    // rounds to 50.23.
                    double humidity = (((rawhumidity / 100.0f) - 0.958) / 0.0307);
                    humidity = Math.Round(humidity, 2);
                    var humfloat = Convert.ToSingle(humidity);

                    // A reading is rejected when byte 0 is not 7, humidity falls outside 0 to 100,
                    // or the temperature is below zero. All 11 bytes are then logged in hex and
                    // the previous T and H values are kept.
                    if (subBuffer[0] != 7 || humfloat > 100 || humfloat < 0 || tempfloat < 0)
                    {
                        string str = "  ";
                        for (int i = 0; i < buffer.Length; i++)
                            str += buffer[i].ToString("X") + " ";
                        compasGlobals.Debug.DebugStringsExceptions.AddString("1-wire strange value - temp: " + tempfloat + " - hum: " + humfloat + str);
                    }
                    else
                    {
                        UpdateOrCreateData(T, tempfloat);
                        UpdateOrCreateData(H, humfloat);
                    }
                }
            }
        }
    }
}
