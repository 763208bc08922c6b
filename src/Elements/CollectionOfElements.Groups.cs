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

		/// <summary>
		/// The elements of that group and subgroup, in the order they were added; an empty (or null) group or
		/// subgroup picks them all.
		/// </summary>
		public Collections.CollOfElementNameGroupSubGroup FilterBy (string group, string subgroup) {
			var elements = new Collections.CollOfElementNameGroupSubGroup ();
			foreach (T t in Items) {
				var withGroup = t as IElementNameGroupSubGroup;
				if (withGroup == null) continue;
				if (!string.IsNullOrEmpty (group) && withGroup.Group != group) continue;
				if (!string.IsNullOrEmpty (subgroup) && withGroup.Subgroup != subgroup) continue;
				elements.Add (withGroup);
			}
			return elements;
		}
	}
}
