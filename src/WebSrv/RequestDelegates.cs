namespace ZalmeMex.WebSrv
{
    /// <summary>
    /// Raised by RequestListener for each accepted connection.
    /// </summary>
    /// <param name="sender">The RequestListener that accepted the connection.</param>
    /// <param name="e">The accepted socket and its stream.</param>
    public delegate void ReceiveRequestDelegate(object sender, ListenerEventArgs e);

    /// <summary>
    /// Raised by HttpRequestExtractor when a whole request has been read from a connection.
    /// </summary>
    /// <param name="sender">The HttpRequestExtractor that read the request.</param>
    /// <param name="e">The request, ready for processing.</param>
    public delegate void CompleteRequestDelegate(object sender, ExtractorEventArgs e);
}
