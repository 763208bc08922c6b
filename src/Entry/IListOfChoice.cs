/*
 * Contract for objects that offer their choices as a list of strings.
 */
using System.Collections.Generic;

namespace ZalmeMex.Entry
{
	public interface IListOfChoice
	{
		List<string> ListOfChoices { get; }
	}
}
