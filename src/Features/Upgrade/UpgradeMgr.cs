/*
 * Exposes an operating system flash update as control element 103 on an equipment, once BindCt103
 * has registered UpdateOs as its handler. In CF mode the special name "CLEAR REGISTRY", matched in
 * any letter case because the name is upper-cased first, launches an update tool to clear the
 * registry, raises a major reboot event and flags the controller for reboot. Any other name is
 * resolved under the firmware folder and handed to the platform's OS upgrade interface. An
 * information event is logged only when that interface reports success.
 */
using System.Diagnostics;
using System.IO;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Upgrade
{
	/// <summary>
	/// Generic management of upgrade for compas application and operating system
	/// </summary>
	public class UpgradeMgr : CompasFeature
	{
		/// <summary>
		/// Method to overwrite for specific feature description
		/// </summary>
		/// <returns></returns>
		public override string FeatureDescription()
		{
			return "Generic management of upgrade for compas application and operating system";
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="compasGlobals"></param>
		public UpgradeMgr(CompasGlobals compasGlobals)
			: base(compasGlobals, "Upgrade Mgr")
		{
		}

		private SetValueCode UpdateOs(string filename)
		{
			// The registry branch is taken only in CF mode; in other modes "clear registry" is
			// treated as an ordinary firmware file name.
			if (PlatformMgr.CompasMode == CompasMode.Cf && filename.ToUpper() == "CLEAR REGISTRY")
			{

				try
				{
					var site = CompasGlobals.Site;
					var process = new Process
					{
						StartInfo = { FileName = @"\windows\update.exe", Arguments = "/cu" }
					};
					// The event is added and the reboot flag set before the process starts, so
					// both stay in place even if Start throws and CommandError is returned.
					site.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrSite.ControllerRebootRequired, CStrSite.RegistryCleared),  CStrGeneric.Controller,CStrSite.Reboot, SeverityType.Major));
					CompasGlobals.RebootMgr.MustReboot = true;
					process.Start();
				}
				catch
				{
					return SetValueCode.CommandError;
				}
				return SetValueCode.CommandExecuted;
			}
			// The name is appended to the firmware folder path, and a file missing from there
			// returns BadArgument without calling the platform.
			var fullPathName = CompasGlobals.FileMgr.GetFullPath(@"\user\firmware\" + filename);
			if (!File.Exists(fullPathName))
				return SetValueCode.BadArgument;
			// The platform's result code is returned unchanged whether it succeeded or not.
			var result=  PlatformMgr.OsPlatformInterface.StartOsUpgrade(fullPathName);
			if (SetValueSuccess(result) )
				CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrGeneric.StartingOsUpgrade,InternalStr.New(filename)), CStrGeneric.Controller,null, SeverityType.None));
			return result;
		}

		/// <summary>
		/// Bind control element 103 : Start OS upgrade
		/// </summary>
		/// <param name="bindedEqu"></param>
		public void BindCt103(Equipment bindedEqu)
		{
			// The last argument is the help text shown to users: the firmware must already have
			// been uploaded over FTP into /user/firmware.
			bindedEqu.ElementControl(103, CStrSite.FlashBinary, CStrGeneric.Files, null, UpdateOs, "This control element is used to start a binary flash update of the operating system. You need to upload first the firmware trough ftp in the /user/firmware path.", CStrApi.Empty);
		}
	}

}
