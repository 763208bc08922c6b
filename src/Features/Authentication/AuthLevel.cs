/*
 * Ordered access levels: None is 0, Basic to Expert are 1 to 3, and Admin is 5.
 */
namespace ZalmeMex.Features.Authentication
{
	public enum AuthLevel
	{
		None = 0,
		Basic,
		Custom,
		Expert,
		Admin = 5
	}
}
