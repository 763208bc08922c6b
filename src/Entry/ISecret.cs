/*
 * Contract for objects that carry a settable flag marking them as secret.
 */
using ZalmeMex.Elements;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface ISecret
	{
		bool IsSecret { get; set; }
	}
}
