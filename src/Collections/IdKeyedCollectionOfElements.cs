using ZalmeMex.Elements;

namespace ZalmeMex.Collections
{
	/// <summary>
	/// Elements of one table, found by their id: the collection of elements under the name the
	/// newer tables use.
	/// </summary>
	public class IdKeyedCollectionOfElements<T> : CollectionOfElements<T> where T : IElementId
	{
	}
}
