/*
 * Builds one RADIUS attribute in wire form: a type byte, a length byte counting the two header
 * bytes, then the value. IP-address types are parsed and stored as address bytes, other string
 * values are stored as ASCII, and byte values are copied as given. Index and Name record the type
 * after a successful build.
 */
namespace ZalmeMex.CustLibs.Radius
{
    using System;
    using System.Net;
    using System.Text;

    public class RadiusAttribute
    {
        private byte[] _pPacket;

        public Enum.AttributeTypes Index { get; private set; }

        public byte[] Attribute { get; set; }

        public byte[] Packet => this._pPacket;

        public string Name { get; private set; }

        public RadiusAttribute()
        {
        }

        public RadiusAttribute(Enum.AttributeTypes type, string value)
        {
            this.AssembleAttribute(type, value);
        }

        public RadiusAttribute(Enum.AttributeTypes type, byte[] value)
        {
            this.AssembleAttribute(type, value);
        }

        public bool AssembleAttribute(Enum.AttributeTypes type, string value)
        {
            bool returnBool;

            // For these two types an IPv4 address gives 4 value bytes and a 6-byte packet.
            if(type == Enum.AttributeTypes.NASIPAddress || type == Enum.AttributeTypes.FramedIPAddress)
            {
                try
                {
                    var address = IPAddress.Parse(value);
                    var bAddress = address.GetAddressBytes();
                    var result = new byte[bAddress.Length + 2];
                    result[0] = (byte)type;
                    result[1] = Convert.ToByte(result.Length);
                    Array.Copy(bAddress, 0, result, 2, bAddress.Length);
                    this._pPacket = result;
                    this.Index = type;
                    this.Name = Enum.AttributeTypesHelper.dico[type];
                    returnBool = true;
                }
                catch (Exception)
                {
                    // An unparsable address leaves Index at 0, which
                    // RadiusListExtension.SetAttribute checks to leave the attribute out.
                    this.Index = 0;
                    returnBool = false;
                }
            }
            else
            {
                var result = new byte[value.Length + 2];
                result[0] = (byte)type;
                // The length byte must fit in 0 to 255, so Convert.ToByte throws for a value
                // longer than 253 chars.
                result[1] = Convert.ToByte(result.Length);
                // ASCII encodes one byte per char, so the encoded length equals value.Length.
                Array.Copy(Encoding.ASCII.GetBytes(value), 0, result, 2, value.Length);
                this._pPacket = result;
                this.Index = type;
                this.Name = Enum.AttributeTypesHelper.dico[type];
                returnBool = true;
            }

            return returnBool;
        }

        private void AssembleAttribute(Enum.AttributeTypes type, byte[] value)
        {
            var result = new byte[value.Length + 2];

            result[0] = (byte)type;
            result[1] = Convert.ToByte(result.Length);
            Array.Copy(value, 0, result, 2, value.Length);
            this._pPacket = result;
            this.Index = type;
            this.Name = Enum.AttributeTypesHelper.dico[type];
        }
    }
}
