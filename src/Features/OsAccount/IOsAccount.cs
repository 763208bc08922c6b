/*
 * Operating-system account contract: a login with a password hash and an SSH key, flags for what
 * may change and what exists, and calls to set a password or hash, add a key or clear the keys,
 * each returning a bool.
 */
using ZalmeMex.Entry;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.OsAccount
{
	public interface IOsAccount
	{
		string Login { get; }

		string PasswordHash { get; }

		string SShKey { get; }

		bool CanChangePassword { get; }

		bool CanChangeSshKey { get; }

		bool HasSshKey { get; }

		bool HasPassword { get; }

		bool SetNewPassword(string password);

		bool SetNewHash(string hash);

		bool AddSshKey(string sshKey);

		bool ClearSshKeys();
	}
}
