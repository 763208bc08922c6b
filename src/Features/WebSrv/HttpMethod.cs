

/*
 * HTTP method values plus Invalid and Any; Get is zero, so it is the default value.
 */
namespace ZalmeMex.Features.WebSrv
{
	public enum HttpMethod
	{
		Get = 0,
		Post,
		Put,
		Delete,
		Invalid,
		Any
	}
}  // namespace
