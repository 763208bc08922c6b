namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// The media type that ResponseHttp sends for a file extension ("json", ".html", ".b.json").
    /// </summary>
    public static class MediaTypes
    {
        public static string GetMimeTypeForFileExtension(string extension)
        {
            return System.Web.MimeMapping.GetMimeMapping("file." + extension.TrimStart('.'));
        }
    }
}
