namespace ZalmeMex.Elements
{
	/// <summary>
	/// An element with a help text, which the web pages show under it when the help is asked.
	/// </summary>
	public interface IHelp
	{
		Features.Strings.IStrPtr Help { get; }
	}
}
