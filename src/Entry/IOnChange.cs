/*
 * Contract that exposes a change callback, together with a delegate that receives a read-only list
 * of integers.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface IOnChange
	{
		DelOnChange OnChange { get; }
	}

	public delegate void OnChangeListOfNumber(System.Collections.ObjectModel.ReadOnlyCollection<int> listOfNumbers);
}
