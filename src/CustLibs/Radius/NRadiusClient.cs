/*
 * Runs a RADIUS Access-Request exchange over UDP for one username. Authenticate and Challenge each
 * build a request packet holding the username, the hidden password or challenge answer and, for a
 * challenge, the saved State. ServerAuth then sends it to the primary server, and to the secondary
 * one only if no reply was received and processed. Building a packet stores a random identifier
 * and request authenticator in fields, and the reply is checked against them, so each send must
 * follow its own build on the same instance. Attributes from an Access-Challenge reply are kept so
 * the next Challenge call can return the State attribute.
 */
namespace ZalmeMex.CustLibs.Radius
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using ZalmeMex.Features.Authentication;

    public class NRadiusClient
    {
        public readonly string Username;
        /// <summary>
        /// Attributes from the most recent Access-Challenge reply, one per type; cleared and
        /// refilled each time a challenge reply with attributes is parsed.
        /// </summary>
        private readonly Dictionary<Enum.AttributeTypes, RadiusAttribute> _lastChallengeAttributeList;
        private readonly RadiusConfig _radiusConfig;
        /// <summary>
        /// Identifier byte of the last request built; the reply's second byte must equal it.
        /// </summary>
        private int _pClientIdentifier;
        /// <summary>
        /// Request authenticator of the last request built, needed to verify the reply's response
        /// authenticator.
        /// </summary>
        private byte[] _requestAuthenticator;

        /// <summary>
        /// Outcome of the last exchange; ServerAuth resets it to GenericError before each attempt
        /// and only replaces it when a reply is processed.
        /// </summary>
        public Enum.RadiusResults Result { get; private set; }

        public NRadiusClient(RadiusConfig radiusConfig, string username)
        {
            this._lastChallengeAttributeList = new Dictionary<Enum.AttributeTypes, RadiusAttribute>();
            this._radiusConfig = radiusConfig;
            this.Username = username;
        }

        /// <summary>
        ///   Authenticate a user
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public Enum.RadiusResults Authenticate(string password)
        {
            if (string.IsNullOrEmpty(this._radiusConfig.ServerMaster))
            {
                this.DebugOutput("Primary server is not configured, cancel login");
                // Stores and returns the enum value -2 when no primary server is configured; no
                // packet is built.
                return this.Result = (Enum.RadiusResults) (-2);
            }
            // This value does not survive: ServerAuth sets Result to GenericError before each
            // attempt.
            this.Result = Enum.RadiusResults.AuthenticationSuccessful;
            var pRadiusPackage = this.GenerateRadiusAuthPackage(password);
            this.ServerAuth(pRadiusPackage);
            return this.Result;
        }

        public Enum.RadiusResults Challenge(string challenge)
        {
            // Unlike Authenticate, this early exit leaves Result unchanged and returns
            // ConnectionRefused.
            if (string.IsNullOrEmpty(this._radiusConfig.ServerMaster))
            {
                this.DebugOutput("Primary server is not configured, cancel login");
                return Enum.RadiusResults.ConnectionRefused;
            }

            // State is included only if an earlier reply on this instance was an Access-Challenge
            // carrying a State attribute.
            var pRadiusChallenge = this.GenerateRadiusChallengePackage(challenge);
            this.ServerAuth(pRadiusChallenge);
            return this.Result;
        }

        private void ServerAuth(byte[] pRadiuspacket)
        {
            // The secondary server is tried only when the primary attempt returned false (timeout,
            // receive error or exception); a reject or challenge from the primary is final. The
            // identical packet, with the same identifier and authenticator, is resent.
            if (!this.ServerAuth(this._radiusConfig.ServerMaster, this._radiusConfig.ServerPortMaster, pRadiuspacket))
            {
                if (!string.IsNullOrEmpty(this._radiusConfig.ServerSecondary))
                {
                    this.ServerAuth(this._radiusConfig.ServerSecondary, this._radiusConfig.ServerPortSecondary, pRadiuspacket);
                }
            }
        }

        /// <summary>
        ///   Send request on the radius server
        /// </summary>
        /// <param name="radiusServer"></param>
        /// <param name="radiusPort"></param>
        /// <param name="pRadiuspacket"></param>
        /// <returns>
        ///   true if a response was received and processed
        /// </returns>
        private bool ServerAuth(string radiusServer, int radiusPort, byte[] pRadiuspacket)
        {
            // Every path that returns false leaves Result as GenericError.
            this.Result = Enum.RadiusResults.GenericError;
            try
            {
                IPAddress serverIpAddress;
                try
                {
                    serverIpAddress = IPAddress.Parse(radiusServer);
                }
                catch (FormatException)
                {
                    // Not an IP literal, so the name is resolved and the first address returned is
                    // used.
                    serverIpAddress = Dns.GetHostEntry(radiusServer).AddressList[0];
                }

                var serverHandlePoint = new IPEndPoint(serverIpAddress, radiusPort);
                this.DebugOutput("Trying to send the Radius-Request to " + serverIpAddress + ":" + radiusPort.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // For a UDP socket, Connect only sets the default remote endpoint, so Send and
                // BeginReceive need no address.
                var serverHandle = new Socket(AddressFamily.InterNetwork,
                                              SocketType.Dgram,
                                              ProtocolType.Udp);
                using(serverHandle)
                {
                    serverHandle.Connect(serverHandlePoint);

                    if (!serverHandle.Connected)
                    {
                        this.DebugOutput("Error connecting " + serverIpAddress + ":" + radiusPort.ToString(System.Globalization.CultureInfo.InvariantCulture) + "... Closing");
                        return false;
                    }

                    serverHandle.Send(pRadiuspacket, SocketFlags.None);

                    // The reply is read in a single receive of at most 1024 bytes.
                    var pReceivedBytes = new byte[1024];
                    int received;
                    var results = serverHandle.BeginReceive(pReceivedBytes, 0, pReceivedBytes.Length, 0, null, null);

                    if (results == null)
                    {
                        return false;
                    }

                    // Waits up to 5 seconds; IsCompleted then tells whether a datagram arrived in
                    // that time.
                    results.AsyncWaitHandle.WaitOne(5000, false);

                    if (results.IsCompleted)
                    {
                        try
                        {
                            received = serverHandle.EndReceive(results);
                        }
                        catch (Exception ex)
                        {
                            this.DebugOutput("Receiver Error :" + ex.Message);
                            serverHandle.Shutdown(SocketShutdown.Both);
                            serverHandle.Close();
                            return false;
                        }
                    }
                    else
                    {
                        this.DebugOutput("TimeOut");
                        serverHandle.Shutdown(SocketShutdown.Both);
                        serverHandle.Close();
                        return false;
                    }

                    serverHandle.Shutdown(SocketShutdown.Both);
                    serverHandle.Close();
                    // Trims the buffer to the bytes received so the length checks in
                    // ProcessServerResponse compare against the real datagram size.
                    var serverResponse = new byte[received];
                    Array.Copy(pReceivedBytes, serverResponse, received);
                    this.Result = this.ProcessServerResponse(serverResponse);
                    return true;
                }
            }
            catch (Exception ex)
            {
                this.DebugOutput("Exception Error: " + ex);
                return false;
            }
        }

        /// <summary>
        ///   Generate Radius Package
        /// </summary>
        /// <returns>
        ///   Radius paclket
        /// </returns>
        private byte[] GenerateRadiusPackage(List<RadiusAttribute> _pAttributeList, byte[] pRa)
        {
            var rand = new Random();
            // The identifier is a pseudo-random byte from 0 to 255, saved so the reply can be
            // matched to this request.
            var clientIdentifier = Convert.ToByte((rand.Next(0, 32000) % 256));
            this._pClientIdentifier = clientIdentifier;
            this._requestAuthenticator = pRa;
            this.DebugOutput("Identifier (Radius-Request): " + this._pClientIdentifier);
            var rightPacketLength = 0;
            foreach (var attribute in _pAttributeList)
            {
                rightPacketLength += attribute.Packet.Length;
            }

            // Four header bytes (code, identifier, 2-byte length) plus the 16-byte authenticator,
            // then the attributes. Example: a 3-char UserName (5-byte attribute) and a 5-char
            // password padded to 16 (18-byte attribute) give 4 + 16 + 5 + 18 = 43.
            var packetLength = 4 + pRa.Length + rightPacketLength;
            var packetPosition = 0;
            var packet = new byte[packetLength];

            // Code Radius-request = 1 (http://freeradius.org/rfc/rfc2865.html#Code)
            packet[0] = 1;
            // = clientIdentifier
            packet[1] = clientIdentifier;
            // packetPosition lags the write offset by one, so the writes below land at offsets 2
            // (big-endian length), 4 (authenticator) and 20 (first attribute).
            packetPosition = 1;
            var resultArray = Utils.IntToByteArray(packetLength);
            Array.Copy(resultArray, 0, packet, packetPosition + 1, 2);
            packetPosition += 2;
            Array.Copy(pRa, 0, packet, packetPosition + 1, pRa.Length);
            packetPosition += pRa.Length;
            foreach (var attribute in _pAttributeList)
            {
                Array.Copy(attribute.Packet, 0, packet, packetPosition + 1, attribute.Packet.Length);
                packetPosition += attribute.Packet.Length;
            }

            return packet;
        }

        private byte[] GenerateRadiusAuthPackage(string password)
        {
            var list = new List<RadiusAttribute>();
            // The authenticator is made first because both the password hiding and the later reply
            // check depend on it.
            var ra = GenerateRa();
            list.SetAttribute(Enum.AttributeTypes.UserName, this.Username);
            list.SetAttribute(Enum.AttributeTypes.UserPassword, Crypto.GeneratePapPw(password, this._radiusConfig.PassPhrase, ra));
            return this.GenerateRadiusPackage(list, ra);
        }

        private byte[] GenerateRadiusChallengePackage(string challenge)
        {
            var list = new List<RadiusAttribute>();
            var ra = GenerateRa();
            list.SetAttribute(Enum.AttributeTypes.UserName, this.Username);
            // The challenge answer is hidden and sent in the User-Password attribute, the same way
            // as a password.
            list.SetAttribute(Enum.AttributeTypes.UserPassword, Crypto.GeneratePapPw(challenge, this._radiusConfig.PassPhrase, ra));

            if (this._lastChallengeAttributeList.ContainsKey(Enum.AttributeTypes.State))
            {
                var statePacket = this._lastChallengeAttributeList[Enum.AttributeTypes.State].Packet;
                // Packet holds the stored attribute with its 2-byte type and length header; the
                // header is stripped here because SetAttribute adds a new one.
                var stateValue = new byte[statePacket.Length - 2];
                Array.Copy(statePacket, 2, stateValue, 0, stateValue.Length);
                list.SetAttribute(Enum.AttributeTypes.State, stateValue);
            }

            return this.GenerateRadiusPackage(list, ra);
        }

        private static byte[] GenerateRa()
        {
            var ra = new byte[16];
            var randomBytes = new byte[ra.Length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }

            for (var i = 0; i < ra.Length; i++)
            {
                // Maps each random byte into 1 to 255 so no authenticator byte is zero: 0 becomes
                // 1, 254 becomes 255 and 255 wraps to 1.
                ra[i] = Convert.ToByte(1 + randomBytes[i] % 255);
            }

            return ra;
        }

        /// <summary>
        ///   Check received package from radius server
        /// </summary>
        /// <param name="receivedBytes"></param>
        private Enum.RadiusResults ProcessServerResponse(byte[] receivedBytes)
        {
            var lengthPacket = receivedBytes.Length;
            Enum.RadiusResults toReturn;
            var hasException = false;
            // An empty datagram is reported as ServerUnreachable.
            if (lengthPacket == 0)
            {
                toReturn = Enum.RadiusResults.ServerUnreachable;
            }
            else
            {
                Enum.PacketTypeCodes code;
                // 20 bytes is the smallest reply accepted: code, identifier, length and the
                // 16-byte response authenticator.
                if (lengthPacket >= 20)
                {
                    code = (Enum.PacketTypeCodes) receivedBytes[0];
                    this.DebugOutput("Code (Radius-Response): " + Enum.PacketTypeCodesHelper.dico[code]);

                    switch (code)
                    {
                        case Enum.PacketTypeCodes.AccessAccept:
                            toReturn = Enum.RadiusResults.AuthenticationSuccessful;
                            break;
                        case Enum.PacketTypeCodes.AccessReject:
                            toReturn = Enum.RadiusResults.RequestRejected;
                            break;
                        case Enum.PacketTypeCodes.AccessChallenge:
                            toReturn = Enum.RadiusResults.Challenged;
                            break;
                        // Any code other than accept, reject or challenge is treated as a failure.
                        default:
                            toReturn = Enum.RadiusResults.PacketTooSmall;
                            hasException = true;
                            break;
                    }
                }
                else
                {
                    toReturn = Enum.RadiusResults.PacketTooSmall;
                    hasException = true;
                }

                // Each later check runs only while no earlier one has failed, in this order:
                // identifier, length field, then authenticator.
                if (lengthPacket >= 20 && !hasException)
                {
                    var clientIdentifier = receivedBytes[1];
                    if (clientIdentifier != this._pClientIdentifier)
                    {
                        toReturn = Enum.RadiusResults.IdentifierNotMatching;
                        hasException = true;
                    }
                }
                else
                {
                    toReturn = Enum.RadiusResults.PacketTooSmall;
                    hasException = true;
                }

                if (lengthPacket >= 20 && !hasException)
                {
                    // The length field is big-endian in bytes 2 and 3 and must equal the datagram
                    // size; for example 0x00, 0x2B means 43 bytes.
                    var packetLength = (receivedBytes[2] << 8) + receivedBytes[3];
                    this.DebugOutput("packet Length (Radius-Response): " + packetLength.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    if (packetLength != lengthPacket)
                    {
                        toReturn = Enum.RadiusResults.PacketLenghtIncorrect;
                        hasException = true;
                    }
                    else if (!this.ResponseAuthenticatorMatches(receivedBytes))
                    {
                        this.DebugOutput("Response authenticator (Radius-Response) does not match");
                        toReturn = Enum.RadiusResults.GenericError;
                        hasException = true;
                    }
                }
                else
                {
                    toReturn = Enum.RadiusResults.PacketTooSmall;
                    hasException = true;
                }

                if (lengthPacket >= 20 && !hasException)
                {
                    if (lengthPacket > 20)
                    {
                        // Attributes are parsed only for Access-Challenge replies, starting right
                        // after the 20-byte header.
                        if (toReturn == Enum.RadiusResults.Challenged)
                        {
                            uint i = 20;
                            this._lastChallengeAttributeList.Clear();
                            while (i < lengthPacket)
                            {
                                // Each attribute is a type byte, a length byte counting both
                                // header bytes, then the value. A missing length byte, a length
                                // below 2 or a length running past the end stops parsing with
                                // PacketLenghtIncorrect, and the attributes read so far are kept.
                                if (i + 1 >= lengthPacket)
                                {
                                    toReturn = Enum.RadiusResults.PacketLenghtIncorrect;
                                    break;
                                }

                                var attributeLength = receivedBytes[i + 1];
                                if (attributeLength < 2 || i + attributeLength > lengthPacket)
                                {
                                    toReturn = Enum.RadiusResults.PacketLenghtIncorrect;
                                    break;
                                }

                                var tmpAttrCotent = new byte[attributeLength - 2];
                                Array.Copy(receivedBytes, (int)i + 2, tmpAttrCotent, 0, tmpAttrCotent.Length);

                                var currentAttr = new RadiusAttribute((Enum.AttributeTypes)receivedBytes[i], tmpAttrCotent);
                                // A repeated attribute type keeps its last occurrence.
                                this._lastChallengeAttributeList[currentAttr.Index] = currentAttr;
                                i += attributeLength;
                            }
                        }
                    }
                }
                else
                {
                    toReturn = Enum.RadiusResults.PacketTooSmall;
                }
            }

            return toReturn;
        }

        private bool ResponseAuthenticatorMatches(byte[] response)
        {
            // Without a 16-byte request authenticator from a built request, or with a reply
            // shorter than the header, the reply cannot be verified and is rejected.
            if (this._requestAuthenticator == null || this._requestAuthenticator.Length != 16 || response.Length < 20)
            {
                return false;
            }

            // The expected value is MD5 of the reply with its authenticator field replaced by the
            // request authenticator, followed by the shared secret.
            var secret = Encoding.GetEncoding("ISO-8859-1").GetBytes(this._radiusConfig.PassPhrase ?? string.Empty);
            var data = new byte[response.Length + secret.Length];
            Array.Copy(response, data, response.Length);
            Array.Copy(this._requestAuthenticator, 0, data, 4, 16);
            Array.Copy(secret, 0, data, response.Length, secret.Length);

            byte[] expected;
            using (var md5 = MD5.Create())
            {
                expected = md5.ComputeHash(data);
            }

            // Differences from all 16 bytes are ORed together, so the comparison covers every byte
            // and does not stop at the first mismatch.
            var diff = 0;
            for (var i = 0; i < 16; i++)
            {
                diff |= expected[i] ^ response[4 + i];
            }

            return diff == 0;
        }

        private void DebugOutput(string output)
        {
            // With no logger configured, the message is dropped.
            this._radiusConfig.Log?.Debug(output);
        }
    }
}
