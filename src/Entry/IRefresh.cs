namespace ZalmeMex.Entry
{
	/// <summary>
	/// A measurement refreshed from its source: it stays valid for a while after its last update.
	/// </summary>
	public interface IRefresh
	{
		int LastUpdateTime { get; }

		uint TimeMsSinceLastUpdate { get; }

		bool Valid { get; }
	}
}
