/*
 * Holds MailAddress entries, rejects null entries, parses a comma-separated address string into
 * entries, and joins entries back into text with ", " in either encoded or plain form. Parsing
 * reads one address at a time through MailBnfHelper, advancing a shared index.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Text;


namespace ZalmeMex.Mailer
{
	public class MailAddressCollection : Collection<MailAddress>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Add(string addresses)
		{
			if (addresses == null)
			{
                throw new ArgumentNullException("addresses");
			}
			// An empty string is rejected separately from null, but a whitespace-only string still
			// reaches ParseValue.
			if (addresses == string.Empty)
			{
				throw new ArgumentException(SR.GetString("net_emptystringcall", new object[]
				{
					"addresses"
				}), "addresses");
			}
			ParseValue(addresses);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InsertItem(int index, MailAddress item)
		{
			// Add and Insert both route here, including the base.Add calls in ParseValue, so a
			// null entry never gets in.
			if (item == null)
			{
                throw new ArgumentNullException("item");
			}
			base.InsertItem(index, item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ParseValue(string addresses)
		{
			int i = 0;
			while (i < addresses.Length)
			{
				MailAddress mailAddress = MailBnfHelper.ReadMailAddress(addresses, ref i);
				if (mailAddress == null)
				{
					break;
				}
				base.Add(mailAddress);
				// Parsing stops without error at the end of input or at any character other than a
				// comma, and keeps the addresses already added.
				if (!MailBnfHelper.SkipCFWS(addresses, ref i))
				{
					break;
				}
				if (addresses[i] != ',')
				{
					break;
				}
				i++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SetItem(int index, MailAddress item)
		{
			if (item == null)
			{
                throw new ArgumentNullException("item");
            }
			base.SetItem(index, item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string ToEncodedString()
		{
			bool first = true;
			StringBuilder stringBuilder = new StringBuilder();
			foreach (MailAddress current in this.Items)
			{
				// The separator goes only between entries, so an empty collection yields an empty
				// string.
				if (!first)
				{
					stringBuilder.Append(", ");
				}
				stringBuilder.Append(current.ToEncodedString());
				first = false;
			}
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			bool first = true;
			StringBuilder stringBuilder = new StringBuilder();
			foreach (MailAddress current in this.Items)
			{
				if (!first)
				{
					stringBuilder.Append(", ");
				}
				stringBuilder.Append(current.ToString());
				first = false;
			}
			return stringBuilder.ToString();
		}
	}
}
