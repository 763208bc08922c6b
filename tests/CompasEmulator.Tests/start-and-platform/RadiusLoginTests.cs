/*
 * Runs the NRadiusClient against small RADIUS servers on loopback UDP, each one serving on a
 * background thread for one exchange. The one-shot server reveals the PAP password with the shared
 * secret and signs its answer with a second secret, so a reply with a wrong signature can be
 * produced. The challenging server sends an Access-Challenge and then checks that the follow-up
 * request carries the State it gave. A client with no primary server is checked without any
 * server.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.CustLibs.Radius;
using ZalmeMex.CustLibs.Radius.Enum;
using ZalmeMex.Features.Authentication;

namespace CompasEmulator.Tests
{
    public class RadiusLoginTests
    {
        /// <summary>
        /// Latin-1 maps each byte 0-255 to one character and back, so byte arrays survive the
        /// string round trips used for hashing and comparing.
        /// </summary>
        static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>
        /// A one-request RADIUS server on 127.0.0.1 (RFC 2865): it reveals the PAP password with
        /// its secret, accepts "compas" for "admin" and rejects anything else; it signs the reply
        /// with signingSecret.
        /// </summary>
        sealed class OneShotRadiusServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which is read back through Port for the
            /// client's config.
            /// </summary>
            readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            readonly Thread _thread;
            public int Port => ((IPEndPoint)_udp.Client.LocalEndPoint).Port;
            public string ReceivedUser;

            public OneShotRadiusServer(string secret, string signingSecret)
            {
                // Receive gives up after 5 s with a SocketException, caught in Serve. Dispose's 6
                // s Join outlasts that.
                _udp.Client.ReceiveTimeout = 5000;
                _thread = new Thread(() => Serve(secret, signingSecret)) { IsBackground = true };
                _thread.Start();
            }

            void Serve(string secret, string signingSecret)
            {
                try
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    var request = _udp.Receive(ref remote);
                    var authenticator = new byte[16];
                    // Bytes 4-19 of a request are its Request Authenticator. Attributes start at
                    // byte 20, each as a type byte, a length byte counting both header bytes, then
                    // the value; for example, a User-Name of "admin" is type 1 with length 7.
                    Array.Copy(request, 4, authenticator, 0, 16);
                    string user = null, password = null;
                    for (int i = 20; i + 1 < request.Length; i += request[i + 1])
                    {
                        var value = new byte[request[i + 1] - 2];
                        Array.Copy(request, i + 2, value, 0, value.Length);
                        if (request[i] == 1) user = Latin1.GetString(value);
                        if (request[i] == 2) password = RevealPap(value, secret, authenticator);
                    }
                    ReceivedUser = user;
                    // Code 2 is Access-Accept and code 3 is Access-Reject.
                    byte code = (byte)(user == "admin" && password == "compas" ? 2 : 3);
                    var reply = new byte[20];
                    reply[0] = code;
                    // The identifier is echoed from the request; the length is 20 with no
                    // attributes, and byte 2 stays 0.
                    reply[1] = request[1];
                    reply[3] = 20;
                    // The Response Authenticator is the MD5 of code, identifier, length, the
                    // request's authenticator and the secret. Using signingSecret here lets a test
                    // make it differ from the client's secret.
                    var signed = new byte[20 + signingSecret.Length];
                    Array.Copy(reply, signed, 4);
                    Array.Copy(authenticator, 0, signed, 4, 16);
                    Array.Copy(Latin1.GetBytes(signingSecret), 0, signed, 20, signingSecret.Length);
                    Array.Copy(MD5.Create().ComputeHash(signed), 0, reply, 4, 16);
                    _udp.Send(reply, reply.Length, remote);
                }
                catch (SocketException)
                {
                }
            }

            /// <summary>
            /// PAP hides each 16-byte block by XOR with MD5(secret + previous). For the first
            /// block, previous is the request authenticator; after that, it is the prior hidden
            /// block. The zero padding up to a multiple of 16 is trimmed from the revealed text.
            /// </summary>
            static string RevealPap(byte[] hidden, string secret, byte[] authenticator)
            {
                var clear = new byte[hidden.Length];
                var previous = authenticator;
                for (int block = 0; block < hidden.Length; block += 16)
                {
                    var key = MD5.Create().ComputeHash(Latin1.GetBytes(secret + Latin1.GetString(previous)));
                    for (int j = 0; j < 16; j++) clear[block + j] = (byte)(hidden[block + j] ^ key[j]);
                    previous = new byte[16];
                    Array.Copy(hidden, block, previous, 0, 16);
                }
                return Latin1.GetString(clear).TrimEnd('\0');
            }

            public void Dispose()
            {
                // Closing the socket also ends a Receive still waiting.
                _udp.Close();
                _thread.Join(6000);
            }
        }

        /// <summary>
        /// A two-request RADIUS server on 127.0.0.1: it answers the first request with an Access-Challenge carrying
        /// a State and two Reply-Messages, and accepts the second only if it echoes the State's value.
        /// </summary>
        sealed class ChallengingRadiusServer : IDisposable
        {
            readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            readonly Thread _thread;
            public int Port => ((IPEndPoint)_udp.Client.LocalEndPoint).Port;

            public ChallengingRadiusServer(string secret)
            {
                _udp.Client.ReceiveTimeout = 5000;
                _thread = new Thread(() => Serve(secret)) { IsBackground = true };
                _thread.Start();
            }

            void Serve(string secret)
            {
                try
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    var request = _udp.Receive(ref remote);
                    // Code 11 is Access-Challenge. The attributes are a State (type 24, length
                    // 2+3) and two Reply-Messages (type 18, lengths 2+14 and 2+11): 34 bytes in
                    // all.
                    Reply(request, 11, "\u0018\u0005ST1\u0012\u0010Enter the code\u0012\u000Dsent by SMS", secret, remote);
                    request = _udp.Receive(ref remote);
                    string state = null;
                    for (int i = 20; i + 1 < request.Length; i += request[i + 1])
                        if (request[i] == 24) state = Latin1.GetString(request, i + 2, request[i + 1] - 2);
                    // The second request is accepted only when its State attribute echoes the
                    // value sent in the challenge.
                    Reply(request, (byte)(state == "ST1" ? 2 : 3), "", secret, remote);
                }
                catch (SocketException)
                {
                }
            }

            void Reply(byte[] request, byte code, string attributes, string secret, IPEndPoint remote)
            {
                var reply = new byte[20 + attributes.Length];
                reply[0] = code;
                reply[1] = request[1];
                reply[3] = (byte)reply.Length;
                // The request authenticator fills the slot while hashing, so the MD5 covers the
                // header, that authenticator, the attributes and the secret before the hash
                // overwrites it.
                Array.Copy(request, 4, reply, 4, 16);
                Array.Copy(Latin1.GetBytes(attributes), 0, reply, 20, attributes.Length);
                var signed = Latin1.GetBytes(Latin1.GetString(reply) + secret);
                Array.Copy(MD5.Create().ComputeHash(signed), 0, reply, 4, 16);
                _udp.Send(reply, reply.Length, remote);
            }

            public void Dispose()
            {
                _udp.Close();
                _thread.Join(6000);
            }
        }

        /// <summary>
        /// The shared secret "testing123" reveals the password; a signingSecret other than it gives
        /// a reply whose signature does not match.
        /// </summary>
        static RadiusResults Login(string password, string signingSecret)
        {
            using (var server = new OneShotRadiusServer("testing123", signingSecret))
            {
                var config = new RadiusConfig { ServerMaster = "127.0.0.1", ServerPortMaster = server.Port, PassPhrase = "testing123" };
                return new NRadiusClient(config, "admin").Authenticate(password);
            }
        }

        [Fact]
        public void RadiusServerAcceptsTheRightPasswordAndRejectsAWrongOne()
        {
            Assert.Equal(RadiusResults.AuthenticationSuccessful, Login("compas", "testing123"));
            Assert.Equal(RadiusResults.RequestRejected, Login("wrong", "testing123"));
        }

        [Fact]
        public void AReplyNotSignedWithTheSharedSecretIsNotTakenAsAnAccept()
        {
            Assert.NotEqual(RadiusResults.AuthenticationSuccessful, Login("compas", "another secret"));
        }

        [Fact]
        public void AChallengeWithTwoReplyMessagesIsAnsweredWithItsState()
        {
            using (var server = new ChallengingRadiusServer("testing123"))
            {
                var config = new RadiusConfig { ServerMaster = "127.0.0.1", ServerPortMaster = server.Port, PassPhrase = "testing123" };
                var client = new NRadiusClient(config, "admin");
                Assert.Equal(RadiusResults.Challenged, client.Authenticate("compas"));
                // The server does not check the code "123456"; the accept depends only on the
                // State carried back.
                Assert.Equal(RadiusResults.AuthenticationSuccessful, client.Challenge("123456"));
            }
        }

        [Fact]
        public void WithoutAPrimaryServerNothingIsSent()
        {
            // A default RadiusConfig names no primary server, and the test asserts
            // ConnectionRefused without any server running.
            var client = new NRadiusClient(new RadiusConfig(), "admin");
            Assert.Equal(RadiusResults.ConnectionRefused, client.Authenticate("compas"));
        }
    }
}
