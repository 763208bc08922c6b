/*
 * Gives mail sending its own ApplicationException type with the two usual constructors, message
 * alone or message with an inner exception, both passed straight to the base class.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Mailer;

public class SmtpException : ApplicationException
{

    /// <summary>
    ///     Smtp Exception Constructor
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SmtpException(string message) : base(message)
    {
    }

    /// <summary>
    ///     Smtp Exception Constructor
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SmtpException(string message, Exception innerexception) : base(message, innerexception)
    {
    }
}
