namespace ZalmeMex.ChangeLog
{
	/// <summary>
	/// The history of the CF controller line (Changes) as a Changelog, which ChangelogNg adds to its own.
	/// </summary>
	public class ChangelogCf : Changelog
	{
		public ChangelogCf()
		{
			foreach (Change change in new ZalmeMex.ChangeLog.Changes().ListOfChanges)
			{
				if (!Versions.Contains(change.Version))
					Versions.Add(change.Version);
				Changes.Add(change);
			}
		}
	}
}
