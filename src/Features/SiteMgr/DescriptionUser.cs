/*
 * Describes a site for users: a name, a description, contact fields, five group labels, a nested
 * Address and a GpsPosition, all stored as config entries. The constructor sets the defaults, and
 * ResetToDefault writes the same values back and cascades into the nested address and position.
 * The two lists must therefore stay in step whenever a field or a default changes.
 */
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Elements;

namespace ZalmeMex.Features.SiteMgr
{
  public class DescriptionUser
  {
    public Entry.EntStringCf Name;
    public Entry.EntStringCf ShortDescription;
    public Entry.EntStringCf Info;
    public Entry.EntStringCf ContactName;
    public Entry.EntStringCf PhoneNumber;
    public Entry.EntStringCf Organization;
    public Entry.EntStringCf Location;
    public Address TheAddress;
    public GpsPosition TheGpsPosition;
    public Entry.EntStringCf Group1;
    public Entry.EntStringCf Group2;
    public Entry.EntStringCf Group3;
    public Entry.EntStringCf Group4;
    public Entry.EntStringCf Group5;

    public DescriptionUser(IDevice device)
    {
      Name = new Entry.EntStringCf("Compas Site");
      ShortDescription = new Entry.EntStringCf("Compas Site Description");
      Info = new Entry.EntStringCf("none");
      // The device is passed on to the nested objects; GpsPosition uses it when building its
      // entries.
      TheAddress = new Address(device);
      TheGpsPosition = new GpsPosition(device);
      ContactName = new Entry.EntStringCf("undefined");
      PhoneNumber = new Entry.EntStringCf("undefined");
      Organization = new Entry.EntStringCf("undefined");
      Location = new Entry.EntStringCf("undefined");
      Group1 = new Entry.EntStringCf("undefined");
      Group2 = new Entry.EntStringCf("undefined");
      Group3 = new Entry.EntStringCf("undefined");
      Group4 = new Entry.EntStringCf("undefined");
      Group5 = new Entry.EntStringCf("undefined");
    }

    /// <summary>
    /// Values are overwritten in place, so the entry objects shared with nested or external code
    /// stay valid.
    /// </summary>
    public void ResetToDefault()
    {
      Name.Value = "Compas Site";
      ShortDescription.Value = "Compas Site Description";
      Info.Value = "none";
      TheAddress.ResetToDefault();
      TheGpsPosition.ResetToDefault();
      ContactName.Value = "undefined";
      PhoneNumber.Value = "undefined";
      Organization.Value = "undefined";
      Location.Value = "undefined";
      Group1.Value = "undefined";
      Group2.Value = "undefined";
      Group3.Value = "undefined";
      Group4.Value = "undefined";
      Group5.Value = "undefined";
    }
  }
}
