/*
 * Publishes diagnostic and status text as virtual files on the monitoring web server.
 * SetUpWebServer maps each file name to a private generator, and the server then calls that
 * generator with a StringBuilder for the response body plus a request info object carrying the
 * query values, authentication ID and HTTP status. All generators read shared state through the
 * CompasGlobals given to the constructor, so SetUpWebServer needs its Webserver and
 * CompasMqttBroker already set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using ZalmeMex.Can;
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.OperatingSystem;
using ZalmeMex.Features.Files;

namespace ZalmeMex.WebSrv.Content
{
	public class TxtGenerator
	{
		private readonly Monitoring.CompasGlobals _compasMonitoringGlobals;
		public void SetUpWebServer()
		{
			WebServer webserver = this._compasMonitoringGlobals.Webserver;
			webserver.AddVirtualFileStringBuilder("threads.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateThreadsTxt));
			webserver.AddVirtualFileStringBuilder("exceptions.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateExceptionsTxt));
			webserver.AddVirtualFileStringBuilder("weblog.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateWeblogTxt));
			webserver.AddVirtualFileStringBuilder("debug.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateDebugTxt));
			webserver.AddVirtualFileStringBuilder("debug_regulation.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateDebugRegulationTxt));
			webserver.AddVirtualFileStringBuilder("debug_battery.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateDebugBatteryTxt));
			webserver.AddVirtualFileStringBuilder("debug_can.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateDebugCANTxt));
			webserver.AddVirtualFileStringBuilder("debug_can_all.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateDebugCANAllTxt));
			webserver.AddVirtualFileStringBuilder("debug_post.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateDebugPostTxt));
			webserver.AddVirtualFileStringBuilder("bandwidth.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateBannwidthStatTxt));
			webserver.AddVirtualFileStringBuilder("files.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateFilelistTxt));
			webserver.AddVirtualFileStringBuilder("timezones.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateAvailableTimeZonesTxt));
			webserver.AddVirtualFileStringBuilder("devices.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateDevicesTxt));
			webserver.AddVirtualFileStringBuilder("entries.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateDeviceEntriesTxt));
			webserver.AddVirtualFileStringBuilder("getod.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateGetODTxt));
			// A single delegate serves all three MIB file names, so each of them returns identical
			// content.
			WebServer.StringBuilderFromInfoDelegate method = new WebServer.StringBuilderFromInfoDelegate(this.CreateMibTxt);
			webserver.AddVirtualFileStringBuilder("SolmeliaCompas.mib", method);
			webserver.AddVirtualFileStringBuilder("DaltaliaCompas.mib", method);
			webserver.AddVirtualFileStringBuilder("Compas.mib", method);
			webserver.AddVirtualFileStringBuilder("get.txt", new WebServer.StringBuilderFromInfoDelegate(this.CreateGetTxt));
			// The broker registers its own content at this point, after all the text files are
			// registered.
			this._compasMonitoringGlobals.CompasMqttBroker.RegisterContent();
		}
		public TxtGenerator(Monitoring.CompasGlobals compasMonitoringGlobals)
		{
			this._compasMonitoringGlobals = compasMonitoringGlobals;
		}
		/// <summary>
		/// The Debug-based generators append the text returned by the matching Debug method
		/// unchanged.
		/// </summary>
		private void CreateThreadsTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextThreads());
		}
		private void CreateExceptionsTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextExceptions());
		}
		private void CreateWeblogTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextWeblog());
		}
		private void CreateDebugTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextDebug());
		}
		private void CreateDebugRegulationTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextDebugRegulation());
		}
		private void CreateDebugBatteryTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextDebugBattery());
		}
		private void CreateDebugCANTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextDebugCAN());
		}
		private void CreateDebugCANAllTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextDebugCANAll());
		}
		private void CreateDebugPostTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(this._compasMonitoringGlobals.Debug.GetTextDebugPost());
		}
		/// <summary>
		/// Writes one line per logical CAN channel, each ended by CRLF; with no channels the body
		/// stays empty.
		/// </summary>
		private void CreateBannwidthStatTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			foreach (LogicalCANChannel current in this._compasMonitoringGlobals.CANChannels)
			{
				strB.Append(current.GetBandwithStat());
				strB.Append("\r\n");
			}
		}
		private void CreateFilelistTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(RemoteFileManager.GetListOfAllFilesInFlashDisk(this._compasMonitoringGlobals));
		}
		/// <summary>
		/// Sorts the list returned by GetTimeZones in place, then writes a heading followed by one
		/// CRLF-terminated zone per line.
		/// </summary>
		private void CreateAvailableTimeZonesTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			List<string> timeZones = this._compasMonitoringGlobals.Time.GetTimeZones();
			timeZones.Sort();
			StringBuilder stringBuilder = new StringBuilder("Available TimeZones:\r\n");
			foreach (string current in timeZones)
			{
				stringBuilder.Append(current + "\r\n");
			}
			strB.Append(stringBuilder);
		}
		private void CreateDevicesTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(HelperInventory.GenerateTxtInfoForInventory(this._compasMonitoringGlobals.Devices));
		}
		private void CreateDeviceEntriesTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append(HelperInventory.GenerateTxtInfoForInventoryEntries(this._compasMonitoringGlobals.Devices));
		}
		/// <summary>
		/// Reads the id query value and asks only CAN channel 0 for object-dictionary info at that
		/// index. A missing id, or one TryParseAndWriteUInt rejects with the bounds 0 and 140,
		/// gives the body "error" and leaves the HTTP status unchanged.
		/// </summary>
		private void CreateGetODTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			uint index = 0u;
			// Output is built separately and appended in one step at the end, so the success and
			// error paths finish through the same append.
			StringBuilder stringBuilder = new StringBuilder("");
			if (info.Hash.Contains("id"))
			{
				string s = info.Hash["id"].ToString();
				if (SomeFunctions.TryParseAndWriteUInt(s, ref index, 0u, 140u))
				{
					this._compasMonitoringGlobals.CANChannels[0].AppendOdInfo(index, stringBuilder);
				}
				else
				{
					stringBuilder.Append("error");
				}
			}
			else
			{
				stringBuilder.Append("error");
			}
			strB.Append(stringBuilder);
		}
		private void CreateMibTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			this._compasMonitoringGlobals.Snmp.AddMibToStringBuilder(ref strB);
		}
		/// <summary>
		/// Looks up the value at the path query parameter for the caller's AuthID; a missing path
		/// is passed as an empty string.
		/// </summary>
		private void CreateGetTxt(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			string empty = string.Empty;
			string path = "";
			if (info.Hash.Contains("path"))
			{
				path = info.Hash["path"].ToString();
			}
			SomeEnum.SetValueCode value = this._compasMonitoringGlobals.Site.GetValue(path, ref empty, info.AuthID);
			// The text GetValue wrote is appended whatever code it returned, so any message it
			// produced reaches the body.
			strB.Append(empty);
			// Ok leaves the status as the caller set it; AccessDenied maps to 401 Unauthorized and
			// every other code to 400 Bad Request.
			if (value != SomeEnum.SetValueCode.Ok)
			{
				if (value == SomeEnum.SetValueCode.AccessDenied)
				{
					info.HttpStatus = HttpStatusCode.Unauthorized;
					return;
				}
				info.HttpStatus = HttpStatusCode.BadRequest;
			}
		}
	}
}
