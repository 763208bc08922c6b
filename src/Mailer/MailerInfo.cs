using ZalmeMex.Authentication;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Mailer
{
	/// <summary>
	/// All configuration items regarding mailing,
	/// including the variable whether the system-mails should be passed on
	/// </summary>
	public class MailerInfo
	{
		internal readonly CompasGlobals _compasGlobals;

		/// <summary>
		/// Should we mail?
		/// </summary>
		public EntBoolCf SmtpEnabled;
		/// <summary>
		/// The name of the smtp server
		/// </summary>
		public EntStringCf SmtpServer;
		/// <summary>
		/// Domain of the smtp-server
		/// </summary>
		public EntStringCf SmtpDomain;
		/// <summary>
		/// Username and password of the currenly used smtp-server
		/// </summary>
		internal UserInfo SmtpUser;
		/// <summary>
		/// Sender-name
		/// </summary>
		public EntStringCf SmtpSender;
		/// <summary>
		/// Recipients of the mail
		/// </summary>
		public EntStringCf SmtpRecipients;
		/// <summary>
		/// Wrapper for SmtpUser for configuration purposes
		/// </summary>
		internal EntStringCfDelegates SmtpUserCf;
		/// <summary>
		/// Minimal severity that triggers mail-sending
		/// </summary>
        public SomeEnum.SeverityType MinimalSeverityForMail;

		/// <summary>
		/// Stays true until SendMailIfNecessary gets a send through, so a pending summary is
		/// retried on later calls.
		/// </summary>
		public bool NeedToSendMail;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MailerInfo(CompasGlobals compasGlobals)
		{
			SmtpEnabled = new EntBoolCf(false);
			SmtpServer = new EntStringCf(null, "smtp", "");
			SmtpDomain = new EntStringCf(null, "domain", "local");
			SmtpUser = new UserInfo(99, "compas", "compas");
			SmtpSender = new EntStringCf(null, "sender", "");
			SmtpRecipients = new EntStringCf(null, "recipients", "");
            MinimalSeverityForMail = SomeEnum.SeverityType.Minor;
			_compasGlobals = compasGlobals;
			// The delegates bind to the UserInfo held in SmtpUser now; assigning a new UserInfo to
			// SmtpUser later leaves SmtpUserCf using the old one.
			SmtpUserCf = new EntStringCfDelegates(SmtpUser.GetStringLogPassword, SmtpUser.UpdateFromConfig);
		}

		/// <summary>
		/// Checks for internal consistency
		/// </summary>
		public bool Valid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Domain and login are not checked; only server, sender and recipients must be
				// non-empty.
				if (string.IsNullOrEmpty(SmtpServer.ValueString))
				{
					return false;
				}
				if (string.IsNullOrEmpty(SmtpSender.ValueString))
				{
					return false;
				}
				if (string.IsNullOrEmpty(SmtpRecipients.ValueString))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// sends mail if necessary
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SendMailIfNecessary()
		{
			// Short-circuit evaluation sends the summary only when enabled and Valid; a disabled
			// or incomplete setup, or a CommandError result, leaves the flag set.
			if (NeedToSendMail && _compasGlobals.MailerInfo.SmtpEnabled.Value &&
				(_compasGlobals.MailerInfo.Valid &&
			     CompasMailer.SendSummary(_compasGlobals) != SomeEnum.SetValueCode.CommandError))
			{
				NeedToSendMail = false;
			}
		}
	}
}
