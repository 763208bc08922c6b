using System;
using ZalmeMex.Elements;
using ZalmeMex.Features.SiteMgr;
using ZalmeMex.Monitoring;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;

namespace ZalmeMex.Features.TrustStore
{
    /// <summary>
    /// extends GenericCommand to define Command TEST_HTTPS_SERVER
    /// execute a valid TLS query on a website given as argument
    /// </summary>
    public class GcTestHttpsServer : GenericCommand
    {
        public GcTestHttpsServer()
            :
                base("TEST_HTTPS_SERVER", "")
        {
        }

        /// <summary>
        /// The arguments go to TestServer unchanged. Any exception is turned into CommandError with
        /// its message, not rethrown.
        /// </summary>
        public override SetValueCode Run(string args, CompasGlobals cg)
        {
            try
            {
                string result;
                bool rep = cg.TrustStoreMgr.TestServer(args, out result);
                if (rep)
                {
                    // A successful test with an empty certificate cache is reported as a warning,
                    // since the platform's CAs, not the trust store, validated it. Failures still
                    // return CommandExecuted, with an ERROR text.
                    if (cg.TrustStoreMgr.CertificatesCache.Count == 0)
                        return SetValueCode.CommandExecuted.WithInfo("WARNING: No trusted CA defined - validated by the platform's CAs");
                    return SetValueCode.CommandExecuted.WithInfo("OK: " + result);
                }
                return SetValueCode.CommandExecuted.WithInfo("ERROR: " + result);
            }
            catch (Exception ex)
            {
                return SetValueCode.CommandError.WithInfo("Other Error: " + ex.Message);
            }
        }
    }
}
