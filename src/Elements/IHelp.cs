using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// An element with a help text, as the pages show it under the element (translated).
	/// </summary>
	public interface IHelp
	{
		IStrPtr Help { get; }
	}
}
