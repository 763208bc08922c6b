/*
 * Contract pairing a base path with a method that returns a URL's JSON response as raw bytes.
 */
using System;

namespace ZalmeMex.Features.WebSrv
{
    public interface IRestInterface
    {
        string BasePath { get; }
        Byte[] GetJsonResponseAsBytes(string url);
    }
}
