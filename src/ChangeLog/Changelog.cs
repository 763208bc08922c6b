using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalmeMex.ChangeLog
{
	/// <summary>
	/// A release history written entry by entry (ChangelogNg): NewFeature, Improvement and BugFix
	/// note the changes of the coming release, Release then gives them their version. The
	/// consolidated history holds the changes of every line (GetAllChanges), newest release first.
	/// </summary>
	public abstract class Changelog
	{
		/// <summary>
		/// The changes of this history, in the order they were written (oldest release first).
		/// </summary>
		protected readonly List<Change> Changes = new List<Change>();

		/// <summary>
		/// The releases of this history, in the order they were written (oldest first).
		/// </summary>
		protected readonly List<VersionInfo> Versions = new List<VersionInfo>();

		private readonly List<KeyValuePair<ChangeType, string>> _changesOfNextRelease = new List<KeyValuePair<ChangeType, string>>();

		/// <summary>
		/// The changes of every line, newest release first; in a release, the last written first.
		/// </summary>
		public List<Change> GetConsolidatedChangelog()
		{
			List<Change> allChanges = GetAllChanges();
			return allChanges.Select((change, index) => new KeyValuePair<int, Change>(index, change))
				.OrderByDescending(x => x.Value.Version.Date)
				.ThenByDescending(x => x.Key)
				.Select(x => x.Value)
				.ToList();
		}

		/// <summary>
		/// Writes the changes as an HTML table, one row per change, in the order given.
		/// </summary>
		public static void AppendChangesHtml(StringBuilder html, List<Change> changes)
		{
			html.Append("<table class='table table-condensed'><tbody>");
			html.Append("<tr><th>Version</th><th>Date</th><th>Type</th><th>Change</th></tr>");
			foreach (Change change in changes)
			{
				html.Append("<tr><td>" + change.Version.Version + " " + change.Version.Reference + (change.Version.Comment != "" ? " (" + change.Version.Comment + ")" : "") + "</td>");
				html.Append("<td>" + change.Version.Date.ToString("yyyy-MM-dd") + "</td>");
				html.Append("<td>" + change.Type + "</td>");
				html.Append("<td>" + System.Web.HttpUtility.HtmlEncode(change.Text) + "</td></tr>");
			}
			html.Append("</tbody></table>");
		}

		/// <summary>
		/// Adds to the list the changes of this history released up to the date given.
		/// </summary>
		public void AddChanges(List<Change> changes, DateTime releasedUntil)
		{
			foreach (Change change in Changes)
			{
				if (change.Version.Date <= releasedUntil)
					changes.Add(change);
			}
		}

		/// <summary>
		/// The changes that the consolidated history shows: this history's own.
		/// </summary>
		protected virtual List<Change> GetAllChanges()
		{
			return new List<Change>(Changes);
		}

		/// <summary>
		/// Closes a release: the changes written since the previous release belong to it.
		/// </summary>
		protected void Release(string reference, string version, DateTime date)
		{
			VersionInfo versionInfo = new VersionInfo(reference, version, date);
			Versions.Add(versionInfo);
			foreach (KeyValuePair<ChangeType, string> change in _changesOfNextRelease)
			{
				new Change(Changes, versionInfo, change.Key, change.Value);
			}
			_changesOfNextRelease.Clear();
		}

		/// <summary>
		/// A change of the coming release; the date it was written on is not shown (the table gives
		/// the release's date).
		/// </summary>
		protected void NewFeature(string text, DateTime date = default(DateTime))
		{
			_changesOfNextRelease.Add(new KeyValuePair<ChangeType, string>(ChangeType.NewFeature, text));
		}

		protected void Improvement(string text, DateTime date = default(DateTime))
		{
			_changesOfNextRelease.Add(new KeyValuePair<ChangeType, string>(ChangeType.Improvement, text));
		}

		protected void BugFix(string text, DateTime date = default(DateTime))
		{
			_changesOfNextRelease.Add(new KeyValuePair<ChangeType, string>(ChangeType.BugFix, text));
		}
	}
}
