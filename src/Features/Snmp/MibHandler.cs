/*
 * Defines the contract for an SNMP handler bound to one root object id, where derived classes
 * answer get, get-next and set requests. The root is fixed at construction, and only derived
 * classes can set the first relative id.
 */
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Authentication;
using ZalmeMex.SnmpLib;
using ZalmeMex.Features.Authentication;


namespace ZalmeMex.Features.Snmp
{
    public abstract class MibHandler
    {
        /// <summary>
        /// A public field that defaults to true, so any caller can exclude this handler from full
        /// walks.
        /// </summary>
        public bool IncludeInFullWalk = true;
        private string _rootObjId;
        private string _firstRelObjId;

        protected MibHandler(string rootObjId)
        {
            RootObjId = rootObjId;
        }

        public string RootObjId
        {
            get { return _rootObjId; }
            private set { _rootObjId = value; }
        }

        public string FirstRelObjId
        {
            get { return _firstRelObjId; }
            protected set { _firstRelObjId = value; }
        }


        public abstract SnmpObjectCompas SnmpGet(string relOid, UserInfo user, ref SetValueCode statusOnGet);
        public abstract string SnmpGetNextRelOid(string relOid);
        public abstract ESnmpErrorCode SnmpSet(string oid, string value, UserInfo user);
    }
}
