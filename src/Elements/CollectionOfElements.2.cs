namespace ZalmeMex.Elements
{
	public partial class CollectionOfElements<T>
	{
		/// <summary>
		/// The elements that can be renamed and reset to their default names.
		/// </summary>
		public CollectionOfElements<IElementNameGroupSubGroupWithDefault> BaseNameGroupSubgroup {
			get {
				var elements = new CollectionOfElements<IElementNameGroupSubGroupWithDefault> ();
				foreach (T t in Items) {
					var withDefault = t as IElementNameGroupSubGroupWithDefault;
					if (withDefault != null)
						elements.Add (withDefault);
				}
				return elements;
			}
		}
	}
}
