/*
 * Serves the embedded web server's GET and POST requests against the shared CompasGlobals passed
 * to the constructor. ActivateGet turns the URL into a file name and query table, then takes the
 * first matching source in a fixed order: custom website pages with `<#compas# data=...>` tags
 * filled by GetCustom, raw files under the flash folder, embedded resources, registered page, XML
 * and stream builder delegates, and CSV exports or record files. It then sends the bytes with the
 * request's MIME type and optional gzip encoding, or a 404 page. ActivatePost dispatches on the
 * URL to fill a posted template, store a multipart upload, write a site value, or load an
 * equipment XML configuration, and ends by sending a 200 text/html reply. IsInsideFolder checks
 * every file path built from request text before it is opened.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.Strings;
using ZalmeMex.Helpers;
using ZalmeMex.Features.Files;
using System.Xml;
using System.Web;
using ZalmeMex.Equipments;

namespace ZalmeMex.WebSrv
{
    using CStr = ZalmeMex.Strings.CStr;

    /// <summary>
    /// Process the HTTP requests and respond to HTTP requests
    /// </summary>
    public class HttpFileProcessor
    {
        /// <summary>
        /// Shared application state used by every handler here: site values and equipment, the
        /// webserver's delegate tables, the HTML generator, the license, the debug log and the
        /// configuration-save flag.
        /// </summary>
        private readonly CompasGlobals _compasMonitoringGlobals;

        /// <summary>
        /// The folder that a request's ?custom_storage= names (C:\test or a folder under it), which the custom2 pages read from
        /// (set by the Features HttpReq, read by HtmlV2Site).
        /// </summary>
        public static string CustomStorage = @"C:\test";

        /// <summary>
        /// constructor is main module that will run many interface for Compas and the web, as well as xml and csv files and the equipment status.
        /// </summary>
        /// <param name="compasMonitoringGlobals">The compasMonitoringGlobals.</param>
        public HttpFileProcessor(CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }

        /// <summary>
        /// Tells whether a file path resolves to a location inside the given folder.
        /// </summary>
        /// <param name="baseFolder">The folder the file must stay in.</param>
        /// <param name="pathFile">The file path.</param>
        /// <returns>true if the file lies inside the folder.</returns>
        internal static bool IsInsideFolder(string baseFolder, string pathFile)
        {
            // Any exception from GetFullPath, such as invalid characters or a null path, ends in
            // false, so a path that cannot be resolved counts as outside.
            try
            {
                string fullBase = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + "\\";
                // GetFullPath collapses "." and ".." segments. For example,
                // "C:\f\records\..\cfg.xml" becomes "C:\f\cfg.xml", which then fails the prefix
                // test against "C:\f\records\".
                string fullPath = Path.GetFullPath(pathFile);
                // The comparison is ordinal and ignores case, matching Windows paths. The folder
                // itself, written without a trailing separator, returns false.
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the custom.
        /// </summary>
        /// <param name="shtml">The shtml.</param>
        /// <param name="httpReq">The HTTP req.</param>
        public void GetCustom(ref string shtml, HttpProcessorWebRequest httpReq)
        {
            // Each pass finds the first remaining tag and replaces every identical copy of it. The
            // loop stops only when no "<#compas# data=" text is left in the string.
            while (true)
            {
                int begin = shtml.IndexOf("<#compas# data=", 0);
                if (begin == -1)
                {
                    break;
                }
                // 15 is the length of "<#compas# data=". For example, "<#compas# data=a.b>" at
                // index 0 gives ende 18 and data "a.b". The tag needs a closing '>'; without one,
                // ende is -1 and Substring throws.
                int ende = shtml.IndexOf(">", begin + 15);
                string data = shtml.Substring(begin + 15, ende - begin - 15);
                string result = "";
                // The site resolves the text between the tag and the '>' as a value path. The
                // caller's AuthID decides access, and the value is written into result.
                SomeEnum.SetValueCode success =_compasMonitoringGlobals.Site.GetValue(data, ref result, httpReq.AuthID);
                // A failed lookup does not stop the page. It becomes inline text: "ACCESS_DENIED"
                // for a denied read, and "<path> NOT EXISTS" for any other failure code.
                if (success != SomeEnum.SetValueCode.Ok)
                {
                    if (success == Elements.SomeEnum.SetValueCode.AccessDenied)
                    {
                        result = "ACCESS_DENIED";
                    }
                    else
                    {
                        result = data + " NOT EXISTS";
                    }
                }
                shtml = shtml.Replace("<#compas# data=" + data + ">", result);
            }
        }

        /// <summary>
        /// Activates the get.
        /// </summary>
        /// <param name="httpReq">The HTTP req.</param>
        public void ActivateGet(HttpProcessorWebRequest httpReq)
        {
            // This object carries the caller's identity, the requested name, the parsed query
            // table, the xls flag, the language and the HttpStatus set by delegates. Every builder
            // delegate below receives it.
            InfoForResponseGeneration infoResponseGeneration = new InfoForResponseGeneration(){AuthID = httpReq.AuthID, Login = httpReq.AuthLogin};

            byte[] sContent = null;
            byte[] arrayFlash = null;
            // AskedFile is the URL-decoded file name. AskedFileWithPath is the absolute path
            // without the query, with its leading slash removed and not decoded, and is used as
            // the embedded resource key.
            infoResponseGeneration.AskedFile = HttpUtility.UrlDecode(httpReq.MyRequest.UrlFile);
            infoResponseGeneration.AskedFileWithPath = httpReq.MyRequest.UrlAbsolutePathNoParam;
            if (infoResponseGeneration.AskedFileWithPath.StartsWith("/"))
            {
                infoResponseGeneration.AskedFileWithPath =
                    infoResponseGeneration.AskedFileWithPath.Substring(1);
            }

            string path = "";
            // "none" sends the bytes as they are, "zip" compresses them before sending, and "_zip"
            // only adds the gzip header.
            string compression = "none";
            
            //dojo needs the special treatment
            if (infoResponseGeneration.AskedFile.EndsWith("dojo.js"))
            {
                // dojo.js gets the gzip Content-Encoding header with unchanged bytes, so the
                // stored resource must already be gzip data.
                compression = "_zip";
            }

            // A ".zip" suffix on a name that has another dot before it asks for compression of the
            // inner file. For example, "data.xml.zip" becomes AskedFile "data.xml" with
            // compression "zip", while "archive.zip" stays unchanged.
            int indexOfZipExtension = infoResponseGeneration.AskedFile.IndexOf(".zip");
            if (indexOfZipExtension != -1)
            {
                if (infoResponseGeneration.AskedFile.Substring(0,indexOfZipExtension).IndexOf('.')!=-1)
                {
                    compression = "zip";
                    infoResponseGeneration.AskedFile = infoResponseGeneration.AskedFile.Substring(0, indexOfZipExtension);
                }
            }

            if (httpReq.MyRequest.UrlAbsolutePath.StartsWith("/"))
            {
                path = httpReq.MyRequest.UrlAbsolutePath;
                path = path.TrimStart(new char[] { '/' });
                path = path.Replace('-', '_');
            }

            // The name is cut at the first ".xls", and formatIsXls tells the builders which format
            // to produce. For example, "report.xls" becomes "report".
            int indexOfXls = infoResponseGeneration.AskedFile.IndexOf(".xls");
            if (indexOfXls != -1)
            {
                infoResponseGeneration.formatIsXls = true;
                infoResponseGeneration.AskedFile = infoResponseGeneration.AskedFile.Substring(0, indexOfXls);
            }
            
            // A bare root or empty file name is served as redirect.html.
            if (infoResponseGeneration.AskedFile == "/" ||
                infoResponseGeneration.AskedFile == "")
            {
                infoResponseGeneration.AskedFile = "redirect.html";

            }

            // Controls whether HTML built by a delegate gets wrapped in the standard doctype, head
            // and body.
            bool withHeader = true;
           
            // The query string is split on '&', and each pair becomes a Hash entry keyed by the
            // text before its first '='. Values are not URL-decoded, and pairs without '=' are
            // skipped.
            if (httpReq.MyRequest.UrlParameters != null)
            {
                string uri = httpReq.MyRequest.UrlParameters;
                string[] arr = uri.Split('&');
                for (int i = 0; i < arr.Length; i++)
                {
                    int equalsposition = arr[i].IndexOf('=');
                    if (equalsposition > -1)
                    {
                        infoResponseGeneration.Hash.Add(arr[i].Substring(0, equalsposition), arr[i].Substring(equalsposition + 1));
                    }
                }
                // "fullhtml=false" in the query sends builder HTML without the wrapper.
                if ((infoResponseGeneration.Hash.Contains("fullhtml")) &&
                    (infoResponseGeneration.Hash["fullhtml"].ToString() == "false"))
                {
                    withHeader = false;
                }
            }

            // Split returns at least one element, so urlParts[0] exists even for an empty
            // directory.
            string[] urlParts = httpReq.MyRequest.UrlDir.Split(new char[] { '/' });

            if (urlParts[0] == "custom")
            {
                string page = "";
                if (infoResponseGeneration.AskedFile == "upload.html")
                {
                    // upload.html is answered with a fixed upload form whose action posts to
                    // custom/toto.html on the loopback address, port 82.
                    page = "<html><head><title>Ma page</title></head><body>" +
                                "<form enctype=\"multipart/form-data\" action=\"http://127.0.0.1:82/custom/toto.html\"" +
                                " method=\"POST\"><input type=\"hidden\" name=\"MAX_FILE_SIZE\" value=\"100000\" />" +
                                "Choose a file to upload: <input name=\"uploadedfile\" type=\"file\" id=\"MyFile\"/><br />" +
                                "<input type=\"submit\" value=\"Upload File\" /></form></body></html>";
                }
                else
                {
                    try
                    {
                        string pathFile = CompasStaticVars.FlashPath + "\\user\\website\\" + httpReq.MyRequest.UrlDir.Replace("/", "\\") + "\\" +
                                        infoResponseGeneration.AskedFile;
                        // A path that leaves the website folder is reported as not found. The
                        // catch below turns that into the page text "Exception: File not found".
                        if (!IsInsideFolder(CompasStaticVars.FlashPath + "\\user\\website\\", pathFile))
                        {
                            throw new FileNotFoundException("File not found", infoResponseGeneration.AskedFile);
                        }
                        // Flash content is read as raw bytes. Everything else is read as text
                        // lines joined with "\n", which normalizes line endings and leaves a
                        // trailing newline.
                        if (httpReq.MimeType == "application/x-shockwave-flash")
                        {
                            //Load the flash file to the stream of a client.
                            FileStream fs = new FileStream(pathFile, FileMode.Open, FileAccess.Read);
                            System.IO.BinaryReader br = new BinaryReader(fs);
                            long numBytes = new System.IO.FileInfo(pathFile).Length;
                            arrayFlash = br.ReadBytes((int)numBytes);
                            br.Close();
                            fs.Close();
                        }
                        else
                        {
                            StreamReader sr = new StreamReader(pathFile);
                            string line = "";
                            while ((line = sr.ReadLine()) != null)
                            {
                                page = page + line + "\n";
                            }
                            sr.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        // Any read error becomes the page body, so the client receives the
                        // exception message as normal content rather than a 404.
                        page = "Exception: " + e.Message;
                    }
                }
                // If reading the Flash file failed, arrayFlash is still null, so sContent stays
                // null and the request ends with a 404.
                if (httpReq.MimeType == "application/x-shockwave-flash")
                {
                    sContent = arrayFlash;
                }
                else
                {
                    // Only text pages get their data tags filled. The result is then encoded as
                    // UTF-8.
                    GetCustom(ref page, httpReq);

                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

                    sContent = encoding.GetBytes(page);
                }
            }
            else if (urlParts.Length > 0 && urlParts[0] == "files")
            {
                // The first 6 characters are removed to drop the "files/" prefix. For example,
                // UrlDir "files/logs" with file "a.txt" reads FlashPath\logs\a.txt. A bare "files"
                // directory is too short, so Substring throws and the empty catch leaves a 404.
                try
                {
                    string pathFile = CompasStaticVars.FlashPath + "\\" + httpReq.MyRequest.UrlDir.Substring("files\\".Length).Replace("/", "\\") + "\\" +
                        infoResponseGeneration.AskedFile;
                    if (!IsInsideFolder(CompasStaticVars.FlashPath + "\\", pathFile))
                    {
                        throw new FileNotFoundException("File not found", infoResponseGeneration.AskedFile);
                    }
                    //Load the flash file to the stream of a client.
                    FileStream fs = new FileStream(pathFile, FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fs);
                    long numBytes = new FileInfo(pathFile).Length;
                    arrayFlash = br.ReadBytes((int)numBytes);
                    br.Close();
                    fs.Close();
                    sContent = arrayFlash;
                }
                catch (Exception)
                {
                }
            }
            else if (Content.EmbeddedRessources.RessourceExist(infoResponseGeneration.AskedFileWithPath))
            {
                // An embedded resource is looked up by its exact path first, then under
                // DefaultWebFolder. Both lookups come before any delegate, so a resource with the
                // same name hides a generated page.
                sContent = Content.EmbeddedRessources.GetRessource(infoResponseGeneration.AskedFileWithPath);
            }
             else if (Content.EmbeddedRessources.RessourceExist(CompasStaticVars.DefaultWebFolder + infoResponseGeneration.AskedFileWithPath))
            {
                sContent = Content.EmbeddedRessources.GetRessource(CompasStaticVars.DefaultWebFolder + infoResponseGeneration.AskedFileWithPath);
            }
            else if (infoResponseGeneration.AskedFile.EndsWith(".html"))
            {
                StringBuilder myResponseHTML = new StringBuilder("");
                if (_compasMonitoringGlobals.Webserver.StrBuilderDelegates.ContainsKey(infoResponseGeneration.AskedFile))
                {
                    // The delegate registered for the exact file name appends the page body. An
                    // .html name with no delegate leaves the builder empty and ends in a 404.
                    _compasMonitoringGlobals.Webserver.StrBuilderDelegates[infoResponseGeneration.AskedFile].Invoke(ref myResponseHTML, infoResponseGeneration);
                    if (infoResponseGeneration.AskedFile == "redirect.html")
                    {
                        // redirect.html is always sent without the wrapper, whatever the query
                        // says.
                        withHeader = false;
                    }
                }
                // A body of 0 or 1 characters counts as no content and falls through to the 404
                // page.
                if (myResponseHTML.Length > 1)
                {
                    if (withHeader)
                    {
                        StringBuilder sFinal = new StringBuilder(
                            "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">");
                        sFinal.Append(
                            "<html xmlns=\"http://www.w3.org/1999/xhtml\" lang=\"en\" xml:lang=\"en\">");
                        sFinal.Append("<head>");
                        // The page title comes from the HTML generator for the request's language.
                        sFinal.Append("<title>" + _compasMonitoringGlobals.HtmlGenerator.WebPageTitle(infoResponseGeneration.Lang) + "</title>");
                        sFinal.Append(
                            "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/>");
                        // The stylesheets and scripts are chosen by exact page name; other pages
                        // get only the title and charset meta tag.
                        if (infoResponseGeneration.AskedFile == "index.html" ||
                            infoResponseGeneration.AskedFile == "index2.html" ||
                            infoResponseGeneration.AskedFile == "manage_files.html")
                        {
                            sFinal.Append(
                                "<link rel=\"stylesheet\" href=\"./style.css\" type=\"text/css\"/>");
                        }
                        if (infoResponseGeneration.AskedFile == "manual.html" ||
                            infoResponseGeneration.AskedFile == "rename.html")
                        {
                            sFinal.Append(
                                "<link rel=\"stylesheet\" href=\"./style_manual.css\" type=\"text/css\"/>");
                        }
                        if (infoResponseGeneration.AskedFile == "index.html" ||
                            infoResponseGeneration.AskedFile == "rename.html" )
                        {
                            sFinal.Append(
                                "<script type=\"text/javascript\" src=\"prototype.js\"></script>");
                            sFinal.Append(
                                "<script type=\"text/javascript\" src=\"functions.js\"></script>");
                        }

                        sFinal.Append("</head><body>");
                        // Append returns sFinal itself, so myResponseHTML now points to the
                        // wrapper followed by the body, and the closing tags go after it.
                        myResponseHTML = sFinal.Append(myResponseHTML);
                        myResponseHTML.Append("</body></html>");
                    }
                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    if (myResponseHTML.Length > 1)
                    {
                        sContent = encoding.GetBytes(myResponseHTML.ToString());
                    }
                }
            }
            else if (_compasMonitoringGlobals.Webserver.StrBuilderDelegates.ContainsKey(infoResponseGeneration.AskedFile))
            {
                StringBuilder response = new StringBuilder();
                _compasMonitoringGlobals.Webserver.StrBuilderDelegates[infoResponseGeneration.AskedFile].Invoke(ref response, infoResponseGeneration);
                if (infoResponseGeneration.HttpStatus == HttpStatusCode.OK)
                {
                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    sContent = encoding.GetBytes(response.ToString());
                }
                else if (infoResponseGeneration.HttpStatus == HttpStatusCode.Unauthorized)
                {
                    httpReq.SendErrorPage("Unauthorized", HttpStatusCode.Unauthorized);
                    return;
                }
                else
                {
                    httpReq.SendErrorPage("Bad Request", HttpStatusCode.BadRequest);
                    return;
                }
            }
            else if (infoResponseGeneration.AskedFile.EndsWith(".xml"))
            {
                //get the wanted data into an xml doc
                XmlDocument doc = null;

                MemoryStream ms = null;
                // A stream builder takes precedence over an XmlDocument builder for the same name.
                // With neither, or with a null result, sContent stays null and the request ends
                // with a 404.
                if (_compasMonitoringGlobals.Webserver.MemStreamBuilderDelegates.ContainsKey(infoResponseGeneration.AskedFile))
                {
                    ms = _compasMonitoringGlobals.Webserver.MemStreamBuilderDelegates[infoResponseGeneration.AskedFile].Invoke(infoResponseGeneration);
                }
                else if (_compasMonitoringGlobals.Webserver.XmlDocBuilderDelegates.ContainsKey(infoResponseGeneration.AskedFile))
                {
                    doc = _compasMonitoringGlobals.Webserver.XmlDocBuilderDelegates[infoResponseGeneration.AskedFile].Invoke(infoResponseGeneration);
                }
                if (ms != null)
                {
                    sContent = ms.ToArray();
                }
                else if (doc != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    // The document is serialized as indented UTF-8 into memory so it can be sent
                    // as bytes.
                    XmlTextWriter textWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                    textWriter.Formatting = Formatting.Indented;
                    doc.WriteTo(textWriter);
                    textWriter.Flush();

                    // The writer leaves the stream at its end, so it is rewound before the whole
                    // buffer is read back into sContent.
                    memoryStream.Position = 0;
                    sContent = new byte[memoryStream.Length];
                    BinaryReader rdr = new BinaryReader(memoryStream);
                    rdr.Read(sContent, 0, sContent.Length);
                    rdr.Close();
                }
            }
            else if (infoResponseGeneration.AskedFile.EndsWith(".csv"))
            {
                if (infoResponseGeneration.AskedFile.EndsWith("data_record.csv"))
                {
                    ZalmeMex.Equipments.Equipment thisEquipment = null;
                    // The equipment comes from the "path" query value when one is given. If that
                    // finds nothing, DC system 1 of the first energy system is used when it
                    // exists.
                    if (infoResponseGeneration.Hash["path"] != null)
                    {
                        thisEquipment = _compasMonitoringGlobals.Site.GetEquipment(infoResponseGeneration.Hash["path"].ToString());
                    }
                    if (thisEquipment == null &&
                        _compasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems.ContainsKey(1))
                    {
                        thisEquipment = _compasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems[1];
                    }
                    string period = "";
                    if (infoResponseGeneration.Hash["period"] != null)
                    {
                        period = infoResponseGeneration.Hash["period"].ToString();
                    }
                    string type = "";
                    if (infoResponseGeneration.Hash["type"] != null)
                    {
                        type = infoResponseGeneration.Hash["type"].ToString();
                    }
                    StringBuilder sb = new StringBuilder("");
                    // The record export needs the Asset license option. Without it, the body is
                    // the translated "License Required" text. With it but no equipment, the body
                    // stays empty and the request gets a 404.
                    if (_compasMonitoringGlobals.MyLicense.HasOption(Elements.SomeEnum.LicOptions.Asset))
                    {
                        if (thisEquipment != null)
                        {
                            sb.Append(thisEquipment.GetCSVFile(period, type));
                        }
                    }
                    else
                    {
                        sb.Append(CStr.Translate("License Required", infoResponseGeneration.Lang));
                    }
                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    if (sb.Length > 1)
                    {
                        sContent = encoding.GetBytes(sb.ToString());
                    }
                }
                else if (infoResponseGeneration.AskedFile.EndsWith("translation.csv"))
                {
                    // The request language is looked up in LangArray, and its position selects the
                    // column of every dictionary entry. For example, LangArray {"en","fr"} with
                    // Lang "fr" gives langIndex 1.
                    int langIndex = -1;
                    if (Dicoline.LangArray != null)
                    {
                        for (int i = 0; i < Dicoline.LangArray.Length; i++)
                        {
                            if (Dicoline.LangArray[i] == infoResponseGeneration.Lang)
                            {
                                langIndex = i;
                                break;
                            }
                        }
                    }
                    StringBuilder sb = new StringBuilder("");

                    // An unknown language writes placeholder header lines and English-only rows
                    // such as "Hello;". A known one writes its language name and code as the two
                    // header lines.
                    if (langIndex == -1 ||
                        Dicoline.LanguageArray[langIndex] == null)
                    {
                        sb.Append("#LANGUAGE;MYLANGUAGE\r\n");
                        sb.Append("#LANG;MYLANG\r\n");
                    }
                    else
                    {
                        sb.Append("#LANGUAGE;" + Dicoline.LanguageArray[langIndex] + "\r\n");
                        if (Dicoline.LangArray != null)
                        {
                            sb.Append("#LANG;" + Dicoline.LangArray[langIndex] + "\r\n");
                        }
                    }

                    if (CStr.Dico != null)
                    {
                        for (int i = 0; i < CStr.Dico.Count; i++)
                        {
                            // Each row is the English text, a ';', then the translation for the
                            // chosen language, ending with CRLF.
                            sb.Append(CStr.Dico[i].English + ";");
                            if (langIndex != -1)
                            {
                                sb.Append(CStr.Dico[i].Translations[langIndex]);
                            }
                            sb.Append("\r\n");
                        }
                    }

                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    if (sb.Length > 1)
                    {
                        sContent = encoding.GetBytes(sb.ToString());
                    }
                }
                else
                {
                    // Any other CSV is read whole from FlashPath\records. Names that resolve
                    // outside that folder or do not exist leave sContent null and produce a 404.
                    string pathFile = CompasStaticVars.FlashPath + "\\records\\" +
                                      infoResponseGeneration.AskedFile;
                    if (IsInsideFolder(CompasStaticVars.FlashPath + "\\records\\", pathFile) &&
                        File.Exists(pathFile))
                    {
                        FileStream fs = new FileStream(pathFile, FileMode.Open, FileAccess.Read);
                        fs.Position = 0;

                        sContent = new byte[fs.Length];

                        BinaryReader rdr = new BinaryReader(fs);
                        rdr.Read(sContent, 0, sContent.Length);
                        fs.Close();
                    }
                }
            }

            if ((sContent != null))
            {
                HttpProcessorWebResponse response = httpReq.GetResponse();

                // For "zip", the bytes are compressed under the inner file name before the header
                // is set, so ContentLength below counts the compressed size.
                if (compression == "zip")
                {
                    sContent = Compression.GenerateZipFileOf(sContent, infoResponseGeneration.AskedFile);
                    response.ContentEncoding = "gzip";
                }
                else if (compression == "_zip")
                {
                    response.ContentEncoding = "gzip";
                }

                // The content type is the MIME type already chosen for the request, not one
                // derived from the source used here.
                response.ContentType = httpReq.MimeType;
                response.ContentLength = sContent.Length;
                response.SendToClient(sContent, httpReq.WorkingSocketManager, httpReq.DigestOk);
            }
            else
            {
                // Every source that produced no bytes ends here with a 404 page.
                httpReq.SendErrorPage("File Not Found", HttpStatusCode.NotFound);
                return;
            }
        }

        /// <summary>
        /// Activates the post.
        /// </summary>
        /// <param name="httpReq">The HTTP req.</param>
        public void ActivatePost(HttpProcessorWebRequest httpReq)
        {
            // If no branch matches, or a branch's checks fail, the reply is a 200 with an empty
            // body.
            string sResult = "";

            // This is the position of the first backRn sequence in the raw body bytes. -1 means
            // the body has no line break, which selects the form-encoded SetValue parsing.
            int nIndex = httpReq.MyRequest.GetRequestDataBytesIndexOf(httpReq.MyRequest.backRn, 0);

            if (httpReq.MyRequest.UrlDir == "custom")
            {
                // Only the last "Content-Type: text/" part of the multipart body is used. Its
                // headers are skipped up to the blank line, and its data ends before the last
                // "\r\n-", the closing boundary. The tags in that text are filled and the result
                // is echoed back.
                if (nIndex != -1 && httpReq.MyRequest.DataUtf8.LastIndexOf("Content-Type: text/") != -1)
                {
                    string myString = httpReq.MyRequest.DataUtf8;
                    int indexContent = myString.LastIndexOf("Content-Type: text/");
                    myString = myString.Substring(indexContent);
                    int po = myString.IndexOf("\r\n\r\n");
                    myString = myString.Substring(po + 4);
                    int end = myString.LastIndexOf("\r\n-");
                    string sData = myString.Substring(0, end);

                    GetCustom(ref sData, httpReq);

                    sResult = sData;
                }
            }
            else if (httpReq.MyRequest.UrlFile == "upload.cgi")
            {
                // Only AuthID 0 may upload; any other ID, including -1, gets the access-denied
                // code.
                if (httpReq.AuthID == -1 || httpReq.AuthID != 0)
                {
                    sResult = SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.AccessDenied);
                }
                else
                {
                    try
                    {
                        // The first line of the body is the multipart boundary, for example
                        // "------abc". Adding 2 to nIndex steps past its line break to the part
                        // headers.
                        string sBoundary = System.Text.Encoding.ASCII.GetString(httpReq.MyRequest.GetPartOfRequestDataBytesFrom(0, nIndex), 0, nIndex);
                        nIndex = nIndex + 2;
                        // nEndHeader is the offset just after the blank line that ends the part
                        // headers, which is where the file bytes start.
                        int nEndHeader = httpReq.MyRequest.GetRequestDataBytesIndexOf(httpReq.MyRequest.endHeaderPattern, 0) + 4;

                        // The end of the file data is marked by a line break followed by the
                        // boundary. Searching from nIndex finds the first such marker after the
                        // part header.
                        byte[] baBoundary = new byte[2 + sBoundary.Length];
                        baBoundary[0] = httpReq.MyRequest.backRn[0];
                        baBoundary[1] = httpReq.MyRequest.backRn[1];
                        for (int i = 0; i < sBoundary.Length; i++)
                        {
                            baBoundary[2 + i] = (byte)sBoundary[i];
                        }
                        int nEndHeadBoundary = httpReq.MyRequest.GetRequestDataBytesIndexOf(baBoundary, nIndex);

                        if (nEndHeadBoundary <= nIndex)
                        {
                            throw new Exception("File Upload - No End seperator found");
                        }

                        // The part header text runs from the end of the boundary line up to the
                        // file data and is parsed for the file name.
                        string sPartHeader = System.Text.Encoding.ASCII.GetString(httpReq.MyRequest.GetPartOfRequestDataBytesFrom(nIndex, (nEndHeader - nIndex)), 0, (nEndHeader - nIndex));

                        //lenght of the file
                        int fileEnd = nEndHeadBoundary - nEndHeader;

                        // Get file attributes
                        int nStart = sPartHeader.IndexOf("name=\"", StringComparison.Ordinal);
                        int nEnd;
                        if (nStart != -1)
                        {
                            nEnd = sPartHeader.IndexOf("\";", nStart, StringComparison.Ordinal);
                        }

                        // Determine filename
                        string sFilename = "";
                        // The file name is the text between `filename="` and `"\r\n`. For example,
                        // `filename="log.txt"` gives "log.txt", since the +10 skips `filename="`.
                        nStart = sPartHeader.IndexOf("filename=\"", StringComparison.Ordinal);
                        if (nStart != -1)
                        {
                            nEnd = sPartHeader.IndexOf("\"\r\n", nStart, StringComparison.Ordinal);
                            if (nEnd != -1)
                            {
                                sFilename = sPartHeader.Substring(nStart + 10, nEnd - nStart - 10);
                            }
                        }

                        // Create new file
                        string pathFile = CompasStaticVars.FlashPath + "\\user\\upload";
                        if (!Directory.Exists(pathFile))
                        {
                            Directory.CreateDirectory(pathFile);
                        }
                        // The folder listing is taken first so an existing file with the exact
                        // same path string makes the upload fail rather than overwrite it.
                        string[] filesInDestination = Directory.GetFiles(pathFile);
                        string uploadFolder = pathFile;
                        pathFile = pathFile + "\\" + sFilename;
                        // A name with folder parts, such as "..\x", that resolves outside the
                        // upload folder is rejected.
                        if (!IsInsideFolder(uploadFolder, pathFile))
                        {
                            throw new Exception("Cannot Upload - Invalid file name " + sFilename);
                        }

                        foreach (string s in filesInDestination)
                        {
                            if (s == pathFile)
                            {
                                throw new Exception("Cannot Upload - File already Exists " + sFilename);
                            }
                        }

                        FileStream fs = new FileStream(pathFile, FileMode.Create);
                        BinaryWriter bw = new BinaryWriter(fs);

                        // The bytes between the part headers and the closing boundary are copied
                        // one at a time, giving fileEnd bytes in total.
                        for (int i = 0; i < fileEnd; i++)
                        {
                            bw.Write(httpReq.MyRequest.RequestDataBytes[nEndHeader + i]);
                        }

                        bw.Close();
                        fs.Close();

                        sResult = SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.CommandExecuted);
                    }
                    catch (Exception e)
                    {
                        // Any parsing or file error is added to the debug exception list and
                        // answered with the command-error code.
                        _compasMonitoringGlobals.Debug.AddToListExceptions(e);
                        sResult = SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.CommandError);
                    }
                }
            }
            else if (httpReq.MyRequest.UrlFile == "SetValue.cgi")
            {
                if (nIndex == -1)
                {
                    // A one-line body must be exactly "path=X&value=Y", with one '=' per pair and
                    // the keys in that order. Values are not URL-decoded, and a value containing
                    // '=' fails the count check, so nothing is set.
                    string[] values = httpReq.MyRequest.DataUtf8.Split('&');

                    if (values.Length == 2)
                    {
                        string[] parameterpath = values[0].Split('=');
                        string[] parametervalue = values[1].Split('=');
                        if (parameterpath.Length == 2 && parametervalue.Length == 2 &&
                            parameterpath[0] == "path" && parametervalue[0] == "value")
                        {
                            SomeEnum.SetValueCode result = _compasMonitoringGlobals.Site.SetValue(parameterpath[1], parametervalue[1], httpReq.AuthID);
                            if (result == SomeEnum.SetValueCode.CommandExecuted)
                            {
                                // A successful write flags the configuration to be saved, so the
                                // change can persist.
                                _compasMonitoringGlobals.ConfigurationMustBeSaved = true;
                            }
                            sResult = SomeEnum.SetValueCodeToString(result);
                        }
                    }
                }
                else
                {
                    string sdata = httpReq.MyRequest.DataUtf8;

                    string path = "";
                    string value = "";
                    // In a multi-line body, the first line is "path=..." and the rest is
                    // "value=..." with one trailing CRLF removed. Unlike the form-encoded case,
                    // the value here may contain '=' and '&'.
                    path = sdata.Substring(0, nIndex);
                    value = sdata.Substring(nIndex + "\r\n".Length);
                    if (value.EndsWith("\r\n"))
                    {
                        value = value.Substring(0, value.Length - "\r\n".Length);
                    }

                    if (path.StartsWith("path=") && value.StartsWith("value="))
                    {
                        path = path.Substring("path=".Length);
                        value = value.Substring("value=".Length);

                        SomeEnum.SetValueCode result = _compasMonitoringGlobals.Site.SetValue(path, value, httpReq.AuthID);
                        if (result == SomeEnum.SetValueCode.CommandExecuted)
                        {
                            _compasMonitoringGlobals.ConfigurationMustBeSaved = true;
                        }
                        sResult = SomeEnum.SetValueCodeToString(result);
                    }
                }
            }
            else if (httpReq.MyRequest.UrlFile == "SetValueAndRefresh.cgi")
            {
                if (nIndex != -1)
                {
                    // The path is the first line and the value is the second line only; anything
                    // after the value's next CRLF is dropped.
                    string parameterpath = httpReq.MyRequest.DataUtf8.Remove(nIndex, httpReq.MyRequest.DataUtf8.Length - nIndex);
                    string parametervalue = httpReq.MyRequest.DataUtf8.Remove(0, nIndex + "\r\n".Length);

                    if (parametervalue.IndexOf("\r\n") != -1)
                    {
                        parametervalue = parametervalue.Remove(parametervalue.IndexOf("\r\n"), parametervalue.Length - parametervalue.IndexOf("\r\n"));
                    }
                    string[] paths = parameterpath.Split('=');
                    // The value is split at its first '=' only, so "value=a=b" sets "a=b". The
                    // path must contain exactly one '='.
                    string[] values = parametervalue.Split(new[] { '=' }, 2);

                    if (paths.Length == 2 && values.Length == 2 &&
                        paths[0] == "path" && values[0] == "value")
                    {
                        SomeEnum.SetValueCode result = _compasMonitoringGlobals.Site.SetValue(paths[1], values[1], httpReq.AuthID);
                        if (result == SomeEnum.SetValueCode.CommandExecuted)
                        {
                            _compasMonitoringGlobals.ConfigurationMustBeSaved = true;
                        }

                        string referer = "";
                        // If there is no referer header, the refresh URL is empty.
                        if (httpReq.MyRequest.Headers.Contains("referer"))
                        {
                            referer = httpReq.MyRequest.Headers["referer"].ToString();
                        }

                        // Instead of a code, the reply is a page that immediately reloads the
                        // referring page, so the browser shows the updated value.
                        sResult = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" " +
                                  "\"http://www.w3.org/TR/html4/strict.dtd\">" +
                                  "<html xmlns=\"http://www.w3.org/1999/xhtml\">" +
                                  "<head>" +
                                  "<meta HTTP-EQUIV=\"REFRESH\" content=\"0; url=" + referer + "\"/>" +
                                  "</head>" +
                                  "<body>" +
                                  "</body>" +
                                  "</html>";
                    }
                }
            }
            else if (httpReq.MyRequest.UrlFile == "ProcessXML.cgi")
            {
                try
                {
                    StringBuilder xmlSb = new StringBuilder(httpReq.MyRequest.DataUtf8);
                    // The posted body is parsed as XML from the document root. Then a site-level
                    // EquipmentConfig is filled from it and loaded into the site.
                    XmlReader reader = EquipmentConfig.GetXmlReaderAndGoToXpath(xmlSb, "/");
                    EquipmentConfig eqConfig = new EquipmentConfig(_compasMonitoringGlobals, null, EquStdInfo.InfoSite, 1);
                    eqConfig.SetFromXmlReaderEquipmentLoop(reader, true);

                    _compasMonitoringGlobals.Site.LoadEquipmentConfiguration(eqConfig,true);
                    sResult = "success";
                }
                catch (Exception)
                {
                    // Any failure, in parsing or while loading, is reported as "invalid xml".
                    sResult = "invalid xml";
                }
            }

            HttpProcessorWebResponse response = httpReq.GetResponse();
            // Every POST path that reaches this point replies with 200 OK, and the result text
            // carries the outcome.
            response.StatusCode = HttpStatusCode.OK;
            response.StatusDescription = "OK";
            response.ContentType = "text/html; charset=utf-8";
            response.ContentLength = sResult.Length;
            // The POST reply is sent with the digest flag set to false, unlike GET replies, which
            // pass the request's DigestOk.
            response.SendToClient(sResult, httpReq.WorkingSocketManager, false);
        }
    }
}
