using ZalmeMex.Elements;
using ZalmeMex.Entry.Features;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Strings;
using ConvEntString;
using global::Compas.PublicLibs.Main;

namespace ZalmeMex.Entry
{
	public interface ISecret
	{
		/// <summary>
		/// Flags a value that should be hidden when shown or exported.
		/// </summary>
		bool IsSecret { get; set; }
	}
}
