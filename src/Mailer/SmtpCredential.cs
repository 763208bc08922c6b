/*
 * Wraps NetworkCredential under a mail-specific type, passing the user name, password and domain
 * unchanged to the base constructor and adding nothing else.
 */
using System.Net;
using System.Net.Mail;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Mailer;

public class SmtpCredential : NetworkCredential
{

    /// <summary>
    ///     Create new Credentials
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SmtpCredential(string userName, string password, string domain) : base(userName, password, domain)
    {
    }
}
