/*
 * Encodes one RADIUS attribute as a type byte, a length byte that counts the whole attribute, and
 * the value bytes. It keeps the raw value, the encoded packet, the type and its display name.
 * Types 4 and 8 take an IP address in text form, every other string is stored as ASCII, and a byte
 * array is used as given.
 */
using System;
using System.Runtime.CompilerServices;
using System.Net;
using System.Text;

namespace ZalmeMex.Authentication.Radius
{
    public class RadiusAttribute
    {
        private Byte _pIndex;
        private String _pName;
        private Byte[] _pRadiusAttribute;
        private Byte[] _pPaket;

        public byte Index
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _pIndex; }
        }

        public byte[] Attribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _pRadiusAttribute; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _pRadiusAttribute = value; }
        }

        /// <summary>
        /// The Attribute setter does not rebuild Paket, which keeps the bytes from the last
        /// AssembleAttribute call.
        /// </summary>
        public byte[] Paket
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _pPaket; }
        }

        public String Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _pName; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RadiusAttribute()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RadiusAttribute(Byte type, String value)
        {
            AssembleAttribute(type, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RadiusAttribute(Byte type, Byte[] value)
        {
            AssembleAttribute(type, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AssembleAttribute(Byte type, String value)
        {
            bool Temp;

            // NAS-IP-Address or Framed-IP-Address
            if (type == 4 || type == 8)
            {
                try
                {
                    _pRadiusAttribute = IPAddress.Parse(value).GetAddressBytes();
                    Byte[] paket = new Byte[_pRadiusAttribute.Length + 2];
                    paket[0] = type;
                    paket[1] = Convert.ToByte(paket.Length);
                    Array.Copy(_pRadiusAttribute, 0, paket, 2, _pRadiusAttribute.Length);
                    _pPaket = paket;
                    _pIndex = type;
                    _pName = Utils.TypeToString(type);
                    Temp = true;
                }
                catch (Exception)
                {
                    // When parsing fails, Index becomes 0 and false is returned, while Paket,
                    // Attribute and Name keep their earlier values.
                    _pIndex = 0;
                    Temp = false;
                }
            }
            else
            {
                Byte[] paket = new Byte[value.Length + 2];
                paket[0] = type;
                // Convert.ToByte throws OverflowException when the value exceeds 253 bytes,
                // because the length then passes 255.
                paket[1] = Convert.ToByte(paket.Length);
                _pRadiusAttribute = ASCIIEncoding.ASCII.GetBytes(value);
                Array.Copy(_pRadiusAttribute, 0, paket, 2, value.Length);
                _pPaket = paket;
                _pIndex = type;
                _pName = Utils.TypeToString(type);
                Temp = true;
            }
            return Temp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssembleAttribute(Byte type, Byte[] value)
        {
            Byte[] paket = new Byte[value.Length + 2];
            paket[0] = type;
            paket[1] = Convert.ToByte(paket.Length);
            // Stores the caller's array reference, so later changes to that array show through
            // Attribute but not through Paket.
            _pRadiusAttribute = value;
            Array.Copy(_pRadiusAttribute, 0, paket, 2, value.Length);
            _pPaket = paket;
            _pIndex = type;
            _pName = Utils.TypeToString(type);
        }
    }
}
