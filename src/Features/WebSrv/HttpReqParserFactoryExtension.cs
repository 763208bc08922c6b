/*
 * Chooses the parser for a POST body and builds temporary upload file names. A multipart post gets
 * the generic or the optimized multipart parser, depending on its route; any other request gets
 * null.
 */
using System;
using ZalmeMex.Features.Files;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.WebSrv
{
    public static class HttpReqParserFactoryExtension
    {
        internal static IPostParser GetPostParser(this HttpReq request, CompasGlobals globals)
        {
            // A null request throws; non-multipart requests fall through to a null parser that
            // callers must handle.
            if (request == null)
            {
                throw new ArgumentException("Cannot parse empty request");
            }

            if (request.IsMultipartPost)
            {
                if (!request.Route.IsOptimizedMultipart)
                {
                    return new MultipartGenericParser(request, globals);
                }
                return new MultipartOptimizedFileParser(request, globals);
            }
            return null;
        }

         internal static string GetUploadRandomFileName(this CompasGlobals fileMgr)
        {
            string file = fileMgr.GetRandomFileName();

            // The override is joined by plain concatenation, so it must already end with a path
            // separator.
            if (fileMgr.TempFolderOverride == null)
            {
                return fileMgr.GetFullPathUser("\\upload\\" + file);
            }
            else
            {
                return fileMgr.TempFolderOverride + file;
            }
        }

        internal static string GetRandomFileName(this CompasGlobals fileMgr)
        {
            // The instance is unused; the name is a fresh GUID plus .tmp.
            return (Guid.NewGuid().ToString()) + ".tmp";
        }
    }
}
