/*
 * Internal contract for a POST body parser fed in chunks by Write, each chunk being count bytes
 * taken from start, and then finished with Complete.
 */
namespace ZalmeMex.Features.WebSrv
{
	interface IPostParser
	{
		void Write(byte[] data, int start, int count);
		void Complete();
	}
}
