using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tls.Crypto.Impl.BC;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.TrustStore
{
    public partial class ManagedTlsClient
    {
        /// <summary>
        /// A TLS client of the server named (its name goes in the SNI extension), whose chain the
        /// trust store of compasGlobals validates.
        /// </summary>
        public ManagedTlsClient(CompasGlobals compasGlobals, string serverName)
            : base(new BcTlsCrypto(new SecureRandom()))
        {
            CompasGlobals = compasGlobals;
            _serverName = serverName;
        }
    }
}
