/*
 * Describes one network interface with its IPv4 and IPv6 addresses, masks, MAC bytes, link details
 * and traffic counters, and converts masks and addresses into CIDR text and packed integers. The
 * public fields hold raw values, and the constructor fills them with placeholders. The "My…"
 * accessors first ask the NetworkConfig passed to the constructor to refresh its data if needed,
 * and only then read a field. Reading the fields directly skips that refresh.
 */
using System;
using System.Net;

namespace ZalmeMex.Features.Network{
    public class NetworkInterfaceInfo
    {
        public class Ipv4Stats
        {
            public long BytesReceived { get; private set; }
            public long BytesSent { get; private set; }
            public float BytesReceivedMb { get; private set; }
            public float BytesSentMb { get; private set; }

            /// <summary>
            /// Stores the raw counters and derives megabyte values by dividing by 1024*1024, so
            /// 5242880 bytes gives 5.0.
            /// </summary>
            public void Update(long bytesReceived, long bytesSent)
            {
                BytesReceived = bytesReceived;
                BytesSent = bytesSent;
                BytesReceivedMb = BytesReceived/(1024f*1024f);
                BytesSentMb = BytesSent/(1024f*1024f);
            }
       
        }

        public Ipv4Stats Ipv4Statistics;
        public string Chipset;
        public string Ipv4Address;
        public string Ipv4Mask;
        public string Ipv4Address2;
        public string Ipv4Mask2;
        public string Ipv6SiteLocalAddress;
        public string Ipv6LinkLocalAddress;
        public byte[] MacBytes;

        /// <summary>
        /// Supplies RefreshInfoIfNecessary, which every "My…" accessor calls before it reads a
        /// field.
        /// </summary>
        private NetworkConfig _networkConfig;

        public long Speed { get; set; }
        public string Description { get; set; }
        public string OperationalStatus { get; set; }
        public string InterfaceType { get; set; }

        public string MacBytesAsString()
        {
            // Reads the field without a refresh and gives an empty string for a null array; a full
            // array becomes hyphenated hex pairs.
            return MacBytes == null ? "" : BitConverter.ToString(MacBytes);
        }

        public string Name { get; private set; }

        public NetworkInterfaceInfo(NetworkConfig networkConfig, string name)
        {
            // Placeholders stay in place until something assigns real values; the six zero bytes
            // give "00-00-00-00-00-00".
            Chipset = "Unknown";
            Ipv4Address = "0.0.0.0";
            Ipv4Mask = "0.0.0.0";
            Ipv4Address2 = "0.0.0.0";
            Ipv4Mask2 = "0.0.0.0";
            Ipv6SiteLocalAddress = "";
            Ipv6LinkLocalAddress = "";
            MacBytes = new byte[6];

            Name = name;
            _networkConfig = networkConfig;
        }

        public byte[] MyMacBytes
        {
            get { _networkConfig.RefreshInfoIfNecessary(); return MacBytes; }
        }

        public string MyMacBytesAsString
        {
            // Goes through MyMacBytes, so it refreshes first, unlike MacBytesAsString.
            get { return BitConverter.ToString(MyMacBytes); }
        }

        public string MyIp
        {
            get { _networkConfig.RefreshInfoIfNecessary(); return Ipv4Address; }
        }

        public static uint SubnetToCIDR(string subnetStr)
        {
            var subnet = IPAddress.Parse(subnetStr);
            // get subnet mask in byte[] form
            var subnetBytes = subnet.GetAddressBytes();
            // convert to uint
            var subnetInt = ((uint)(Convert.ToUInt32(subnetBytes[0]) * Math.Pow(256, 3)) 
                + (uint)(Convert.ToUInt32(subnetBytes[1]) * Math.Pow(256, 2))
                + (uint)(Convert.ToUInt32(subnetBytes[2]) * Math.Pow(256, 1))
                + (uint)(Convert.ToUInt32(subnetBytes[3]) * Math.Pow(256, 0)));


            uint bitshift = 0x80000000;
            uint cnt = 0;

            // For an all-ones mask, the loop runs all 32 times and returns 32.
            for (int j = 0; j < 32; j++)
            {
                if ((bitshift & subnetInt).Equals(bitshift))
                {
                    cnt++;
                    bitshift >>= 1;
                }
                else break;
            }

            return cnt;
        }


        public string MyIpCidrNotation
        {
            get
            {
                _networkConfig.RefreshInfoIfNecessary();
                // If the mask fails to parse, the bare address is returned without a suffix.
                try
                {
                //Ipv4Mask to CIDR
                var c=SubnetToCIDR(Ipv4Mask);
                    return Ipv4Address + "/" + c;
                }catch
                {
                    return Ipv4Address;
                }
            }
        }
        public string MyIp2
        {
            get { _networkConfig.RefreshInfoIfNecessary(); return Ipv4Address2; }
        }

        public string MyIpV6LinkLocalAddress
        {
            get { _networkConfig.RefreshInfoIfNecessary(); return Ipv6LinkLocalAddress; }
        }

        public string MyIpV6SiteLocalAddress
        {
            get { _networkConfig.RefreshInfoIfNecessary(); return Ipv6SiteLocalAddress; }
        }

        public uint MyIpUint()
        {
            try
            {
                var ipBytes = MyIp.Split('.');
                var intBytes = new uint[4];
                for (int i = 0; i < 4; i++) intBytes[i] = uint.Parse(ipBytes[i]);
                return intBytes[0] + (intBytes[1] << 8) + (intBytes[2] << 16) + (intBytes[3] << 24);
            }
            catch { return 0; }
        }

        public string MyMask
        {
            get { _networkConfig.RefreshInfoIfNecessary(); return Ipv4Mask; }
        }

        public string MyMask2
        {
            get { _networkConfig.RefreshInfoIfNecessary(); return Ipv4Mask2; }
        }

        /// <summary>
        /// Packs the mask in the same byte order as MyIpUint and returns 0 when parsing fails.
        /// </summary>
        public uint MyMaskUint()
        {
            try
            {
                var maskBytes = MyMask.Split('.');
                var intBytes = new uint[4];
                for (int i = 0; i < 4; i++) intBytes[i] = uint.Parse(maskBytes[i]);
                return intBytes[0] + (intBytes[1] << 8) + (intBytes[2] << 16) + (intBytes[3] << 24);
            }
            catch { return 0; }
        }
    }
}
