/*
 * Serves a fixed set of SNMP objects below a root OID, each named by a relative OID string such as
 * "1.3.0". The constructor fills a table of delegates, one per relative OID, so each get rebuilds
 * its value from current site and counter state. Get looks entries up in that table, get-next
 * walks its keys in enumeration order, and set changes only three site description fields.
 */
using System.Collections.Generic;
using ZalmeMex.Authentication;
using ZalmeMex.SnmpLib;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Snmp
{
	public class StdMibHander : MibHandler
	{
		public delegate SnmpObjectCompas GetObject();

		private CompasGlobals _compasGlobals;

		/// <summary>
		/// Keys are relative OIDs; Add throws on a duplicate key, so each OID can be registered
		/// once.
		/// </summary>
		public Dictionary<string, GetObject> dico;

		public StdMibHander(string rootObjId, CompasGlobals compasGlobals)
			: base(rootObjId)
		{
			dico = new Dictionary<string, GetObject>();
			_compasGlobals = compasGlobals;
			// Matches the first key added below.
			FirstRelObjId = "1.1.0";
			dico.Add("1.1.0", delegate
			{
				return new SnmpObjectCompas("GARDERA Group - Compas Monitoring System", SnmpagentObjTypes2.OtOctetString);
			});
			dico.Add("1.2.0", delegate
			{
				return new SnmpObjectCompas(SnmpLib.Snmp.CompanyObjId, SnmpagentObjTypes2.OtObjectId);
			});
			dico.Add("1.3.0", delegate
			{
				// Uptime is formatted with the shared culture setting rather than the thread's
				// current culture.
				return new SnmpObjectCompas(_compasGlobals.Snmp.SysUpTime.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtTimeTicks);
			});
			dico.Add("1.4.0", delegate
			{
				return new SnmpObjectCompas(_compasGlobals.Site.ProxyS.TheDescriptionUser.ContactName.Value, SnmpagentObjTypes2.OtOctetString);
			});
			dico.Add("1.5.0", delegate
			{
				return new SnmpObjectCompas(_compasGlobals.Site.ProxyS.TheDescriptionUser.Name.Value, SnmpagentObjTypes2.OtOctetString);
			});
			dico.Add("1.6.0", delegate
			{
				return new SnmpObjectCompas(_compasGlobals.Site.ProxyS.TheDescriptionUser.Location.Value, SnmpagentObjTypes2.OtOctetString);
			});
			dico.Add("1.7.0", delegate
			{
				return new SnmpObjectCompas("72", SnmpagentObjTypes2.OtInteger);
			});
			dico.Add("11.1.0", delegate
			{
				return new SnmpObjectCompas(_compasGlobals.Snmp.TotalCounter.ToString(), SnmpagentObjTypes2.OtCounter32);
			});
			dico.Add("11.2.0", delegate
			{
				return new SnmpObjectCompas(_compasGlobals.Snmp.TotalCounter.ToString(), SnmpagentObjTypes2.OtCounter32);
			});
			dico.Add("11.3.0", delegate
			{
				return new SnmpObjectCompas("0", SnmpagentObjTypes2.OtCounter32);
			});
			dico.Add("11.4.0", delegate
			{
				return new SnmpObjectCompas(_compasGlobals.Snmp.EntAuthFailureCounter.ValueString, SnmpagentObjTypes2.OtCounter32);
			});
			dico.Add("11.5.0", delegate
			{
				return new SnmpObjectCompas(_compasGlobals.Snmp.EntAuthFailureCounter.ValueString, SnmpagentObjTypes2.OtCounter32);
			});
			dico.Add("11.6.0", delegate
			{
				return new SnmpObjectCompas("0", SnmpagentObjTypes2.OtCounter32);
			});
			dico.Add("11.8.0", delegate
			{
				return new SnmpObjectCompas("0", SnmpagentObjTypes2.OtCounter32);
			});
			dico.Add("11.9.0", delegate
			{
				return new SnmpObjectCompas(_compasGlobals.Snmp.EntNoSuchNames.ValueString, SnmpagentObjTypes2.OtCounter32);
			});
		}

		public override SnmpObjectCompas SnmpGet(string relOid, UserInfo user, ref SetValueCode statusOnGet)
		{
			// Unknown relative OIDs yield null; known ones run their delegate, so the value is
			// read at call time.
			if (!dico.ContainsKey(relOid))
			{
				return null;
			}
			return dico[relOid]();
		}

		public override string SnmpGetNextRelOid(string relOid)
		{
			// The flag marks an exact match so that the next key in enumeration order is returned.
			// Example: "1.3.0" skips "1.1.0" and "1.2.0", matches itself at equal length, sets the
			// flag, and "1.4.0" comes back. A shorter prefix such as "1" returns the first longer
			// key it prefixes, "1.1.0". After the last key "11.9.0", or with no match, the result
			// is "END".
			bool flag = false;
			foreach (KeyValuePair<string, GetObject> item in dico)
			{
				if (flag)
				{
					return item.Key;
				}
				if (!item.Key.StartsWith(relOid))
				{
					continue;
				}
				if (relOid.Length < item.Key.Length)
				{
					return item.Key;
				}
				flag = true;
			}
			return "END";
		}

		public override ESnmpErrorCode SnmpSet(string oid, string value, UserInfo user)
		{
			// Permission is checked before the OID, so a user without it gets an authorization
			// error even for read-only OIDs.
			if (!_compasGlobals.Site.IsWriteAllowed(user.Id))
			{
				return ESnmpErrorCode.AuthorizationError;
			}
			switch (oid)
			{
			case "1.4.0":
				_compasGlobals.Site.ProxyS.TheDescriptionUser.ContactName.Value = value;
				return ESnmpErrorCode.NoError;
			case "1.5.0":
				_compasGlobals.Site.ProxyS.TheDescriptionUser.Name.Value = value;
				return ESnmpErrorCode.NoError;
			case "1.6.0":
				_compasGlobals.Site.ProxyS.TheDescriptionUser.Location.Value = value;
				return ESnmpErrorCode.NoError;
			// Every other OID, registered or not, is reported read-only.
			default:
				return ESnmpErrorCode.ReadOnly;
			}
		}
	}
}
