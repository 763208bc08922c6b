/*
 * Forwards SNMP get, get-next and set requests for one MIB subtree to the site object held in the
 * shared globals, passing the caller's user id along. Object ids go through unchanged, and the
 * site's numeric set result is cast straight to the error-code enum.
 */
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Authentication;
using ZalmeMex.SnmpLib;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Monitoring;


namespace ZalmeMex.Features.Snmp
{
    public class GenericMibHandler : MibHandler
    {
        private CompasGlobals _compasGlobals;

        public GenericMibHandler(string rootObjId, CompasGlobals compasGlobals) : base(rootObjId)
        {
            _compasGlobals = compasGlobals;
            // A walk of this subtree starts from relative id 1.0.
            FirstRelObjId = "1.0";
        }


        public override SnmpObjectCompas SnmpGet(string relOid, UserInfo user, ref SetValueCode statusOnGet)
        {
            return _compasGlobals.Site.SNMPGet(relOid, user.Id, ref statusOnGet);
        }


        public override string SnmpGetNextRelOid(string relOid)
        {
            return _compasGlobals.Site.SNMPGetNextOid(relOid);
        }


        public override ESnmpErrorCode SnmpSet(string oid, string value, UserInfo user)
        {
            return (ESnmpErrorCode)_compasGlobals.Site.SNMPSet(oid, value, user.Id);
        }
    }
}
