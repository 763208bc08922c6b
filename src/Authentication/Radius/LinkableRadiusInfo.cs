/*
 * Exposes the RADIUS server, port and pass phrase as three Premium-licensed configuration elements
 * that are switched on or off together.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Collections;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Elements;
using ZalmeMex.Strings;
using ZalmeMex.Features.License;

namespace ZalmeMex.Authentication.Radius
{
    public class LinkableRadiusInfo : LinkableCollectionWithSameStartId
    {
        private readonly RadiusConfig _radiusConfig;
        private ElementConfig _ecServer;
        private ElementConfig _ecPort;
        private ElementConfig _ecPassPhrase;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // The local indexes 0, 1 and 2 are offsets: InitAndGetCollection in the base class
            // calls this method, then adds the start id to each element in the collection.
            _ecServer = new ElementConfig(this, 0, CStr._site.RadiusServer, SomeEnum.Unit.None, _radiusConfig.Server, "Radius Server address. If you have a secondary server, you could use a coma to separate it.", LicInfo.Premium);
            _ecPort = new ElementConfig(this, 1, CStr._site.RadiusPort, SomeEnum.Unit.None, _radiusConfig.Port, "Radius Port. If you have a secondary server, you could use a coma to separate it.", LicInfo.Premium);
            _ecPassPhrase = new ElementConfig(this, 2, CStr._site.RadiusSecret, SomeEnum.Unit.None, _radiusConfig.PassPhraseEnctrypted, "Radius PassPhrase", LicInfo.Premium);

            // The elements start disabled until a caller passes true to Enable.
            Enable(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enable(bool enable)
        {
            _ecServer.Disabled = (!enable);
            _ecPort.Disabled = (!enable);
            _ecPassPhrase.Disabled = (!enable);
        }
    }
}
