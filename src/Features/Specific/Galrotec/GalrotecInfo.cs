/*
 * Collects the site's Galrotec-related devices from the sensors-and-actuators table at
 * construction and exposes them as fields. Each field is filled only when its table entry exists
 * and holds a device of the expected type; otherwise it stays null. GetTcWithId then maps a number
 * from 1 to 12 onto the six items of either of the two Sp0151 nodes.
 */
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Specific.Galrotec
{
	public class GalrotecInfo
	{
        /// <summary>
        /// ADIO Sp0151 n°1
        /// </summary>
		public NodeExtensionAdioSp0151 Sp151;

        /// <summary>
        /// ADIO Sp0151 n°2
        /// </summary>
		public NodeExtensionAdioSp0151 Sp1512;

        /// <summary>
        /// ADIO SensorsAndActuators n°1 (s101)
        /// </summary>
		public SensorsAndActuators Sa101;

        /// <summary>
        /// ADIO Adio7
        /// </summary>
		public NodeExtensionAdio7 Adio7;

        /// <summary>
        /// CompasGlobals
        /// </summary>
		public CompasGlobals CompasGlobals;

		public EUiConfig UiConfig
		{
			get
			{
				// Requires Sp151 to be set; reading this property while it is null throws.
				return Sp151.UiConfig;
			}
		}

		public LinkableTcGalrotec GetTcWithId(int id)
		{
			// Ids 1 to 6 map to the first node at index id - 1 and ids 7 to 12 to the second at id
			// - 7; for example, id 8 gives Sp1512.CvsGalrotec[1]. A node that is missing or does
			// not hold exactly six items yields null for its ids.
			if (id < 1 || id > 12)
			{
				return null;
			}
			if (Sp151 != null && id <= 6 && Sp151.CvsGalrotec.Count == 6)
			{
				return Sp151.CvsGalrotec[id - 1];
			}
			if (Sp1512 != null && id >= 7 && Sp1512.CvsGalrotec.Count == 6)
			{
				return Sp1512.CvsGalrotec[id - 7];
			}
			return null;
		}

		public GalrotecInfo(CompasGlobals cg)
		{
			CompasGlobals = cg;
			if (cg.Site.DicoOfSensorsAndActuators.ContainsKey(1u))
			{
				SensorsAndActuators sensorsAndActuators = cg.Site.DicoOfSensorsAndActuators[1u];
				if (sensorsAndActuators.ProxySa != null)
				{
					ProxySensorsAndActuators proxySa = cg.Site.DicoOfSensorsAndActuators[1u].ProxySa;
					if (proxySa != null)
					{
						Sp151 = proxySa.MyIDevice as NodeExtensionAdioSp0151;
					}
				}
			}
			if (cg.Site.DicoOfSensorsAndActuators.ContainsKey(2u))
			{
				SensorsAndActuators sensorsAndActuators2 = cg.Site.DicoOfSensorsAndActuators[2u];
				if (sensorsAndActuators2.ProxySa != null)
				{
					ProxySensorsAndActuators proxySa2 = cg.Site.DicoOfSensorsAndActuators[2u].ProxySa;
					if (proxySa2 != null)
					{
						Sp1512 = proxySa2.MyIDevice as NodeExtensionAdioSp0151;
					}
				}
			}
			if (cg.Site.DicoOfSensorsAndActuators.ContainsKey(3u))
			{
				SensorsAndActuators sensorsAndActuators3 = cg.Site.DicoOfSensorsAndActuators[3u];
				// Entry 3 is kept only when its proxy is a sensors-and-actuators proxy whose
				// device is an Adio7 node.
				ProxySensorsAndActuators proxySensorsAndActuators = sensorsAndActuators3.Proxy as ProxySensorsAndActuators;
				if (proxySensorsAndActuators != null && proxySensorsAndActuators.MyIDevice is NodeExtensionAdio7)
				{
					Adio7 = sensorsAndActuators3.ProxySa.MyIDevice as NodeExtensionAdio7;
				}
			}
			if (cg.Site.DicoOfSensorsAndActuators.ContainsKey(101u))
			{
				SensorsAndActuators sensorsAndActuators4 = cg.Site.DicoOfSensorsAndActuators[101u];
				// Entry 101 is kept only when its table data contains both 11 and 12.
				if (sensorsAndActuators4.TableData.Contains(11u) && sensorsAndActuators4.TableData.Contains(12u))
				{
					Sa101 = sensorsAndActuators4;
				}
			}
		}
	}
}
