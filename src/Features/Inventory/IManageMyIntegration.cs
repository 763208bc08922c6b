/*
 * Contract for devices that try to join the site through the inventory, handle their own removal,
 * and state the licence they need.
 */
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Inventory;

namespace ZalmeMex.Features.Inventory
{
	public interface IManageMyIntegration
	{
		bool TryToIntegrateInSite(DeviceInventory inventoryMgr);

		bool ManageRemoval();

		LicInfo RequiredLicence();
	}
}
