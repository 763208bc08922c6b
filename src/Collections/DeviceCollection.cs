namespace ZalmeMex.Collections
{
	/// <summary>
	/// The devices a manager holds (serial, USB, Ethernet devices ...): a cached collection, so that the managers'
	/// threads walk a copy of it while devices come and go.
	/// </summary>
	public class DeviceCollection<T> : CachedCollection<T>
	{
		/// <summary>
		/// The devices at this moment, as an array that stays the same until the collection changes.
		/// </summary>
		public T[] ItemsCopyCached
		{
			get { return CachedArray; }
		}
	}
}
