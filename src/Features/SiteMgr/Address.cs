/*
 * Holds seven free-text address fields of a site as string config entries, each starting as
 * "undefined". ResetToDefault writes that same value back into every field, so a new field has to
 * be added both in the constructor and in the reset.
 */
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Elements;

namespace ZalmeMex.Features.SiteMgr
{
  public class Address
  {
    public Entry.EntStringCf Street;
    public Entry.EntStringCf City;
    public Entry.EntStringCf Province;
    public Entry.EntStringCf ZipCode;
    public Entry.EntStringCf PostalCode;
    public Entry.EntStringCf Country;
    public Entry.EntStringCf Region;

    public Address(IDevice device)
    {

      Street = new Entry.EntStringCf("undefined");
      City = new Entry.EntStringCf("undefined");
      Province = new Entry.EntStringCf("undefined");
      ZipCode = new Entry.EntStringCf("undefined");
      PostalCode = new Entry.EntStringCf("undefined");
      Country = new Entry.EntStringCf("undefined");
      Region = new Entry.EntStringCf("undefined");


    }

    public void ResetToDefault()
    {
      // Only values are reset; the entry objects stay, so holders of them see the defaults.
      Street.Value = "undefined";
      City.Value = "undefined";
      Province.Value = "undefined";
      ZipCode.Value = "undefined";
      PostalCode.Value = "undefined";
      Country.Value = "undefined";
      Region.Value = "undefined";
    }
  }
}
