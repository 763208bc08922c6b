/*
 * A Modbus list of 16-bit register values that turns them into big-endian bytes for sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

namespace ZalmeMex.Modbus.Data
{
    public partial class RegisterCollection : System.Collections.ObjectModel.Collection<UInt16>, IModbusMessageDataCollection
    {
        public RegisterCollection()
        {
                
        }
        
        public RegisterCollection(params UInt16[] registers)
            : this((IList<UInt16>)registers)
        {
            
        }

        public byte[] NetworkBytes
        {
            get 
            { 
                var byteData = new System.Collections.Generic.List<byte>();
                foreach (var v in this)
                {
                    // HostToNetworkOrder followed by BitConverter yields big-endian bytes on any
                    // host, so 0x1234 gives 0x12 then 0x34.
                    byteData.AddRange(BitConverter.GetBytes((UInt16)IPAddress.HostToNetworkOrder((Int16)v)));
                }
                return byteData.ToArray();
            }
        }

        public byte ByteCount
        {
            // Two bytes per register, the same as the length of NetworkBytes.
            get { return (byte)(this.Count * 2); }
        }

        public override string ToString()
        {
            // For example, registers 1 and 2 give "{1, 2}".
            return "{" + String.Join(", ", (from v in this select v.ToString(Monitoring.CompasStaticVars.TheCultureInfo)).ToArray()) + "}"; 
        }
    }
}
