/*
 * User interface configuration choice; Standard is zero, so it is the default value.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Specific.Galrotec
{
	public enum EUiConfig
	{
		Standard =0,
		Priledex = 1
	}
}
