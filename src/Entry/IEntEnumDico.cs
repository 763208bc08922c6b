/*
 * Contract for entries that map integer values to string labels.
 */
using System.Collections.Generic;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface IEntEnumDico
	{
		Dictionary<int, string> GetEnumDico();
	}
}
