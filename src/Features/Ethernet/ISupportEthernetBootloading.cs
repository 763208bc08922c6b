/*
 * Contract for devices that check a software file, upgrade from it in the background, and report
 * the bootloader's last message.
 */
namespace ZalmeMex.Features.Ethernet
{
	public interface ISupportEthernetBootloading
	{
		bool IsCompatibleWithSoftware(string file);

		bool StartSoftwareUpgradeInBackground(string file);

		string GetBootloaderLastMsg();
	}
}
