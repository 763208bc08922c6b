/*
 * Stores a site's latitude, longitude and altitude as float config entries keyed "lat", "long" and
 * "alti" on the given device. UrlForGoogleMap builds a map link from them each time it is read.
 */
using System;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Elements;

namespace ZalmeMex.Features.SiteMgr
{
  public class GpsPosition
  {
    public Entry.EntFloatKCf Latitude;
    public Entry.EntFloatKCf Longitude;
    public Entry.EntFloatKCf Altitude;

    private string _urlForGoogleMap = "";

    public GpsPosition(IDevice dev)
    {
      // Ranges: latitude -90 to 90, longitude -180 to 180, altitude -6000 to 100000, all
      // defaulting to 0.
      Latitude = new ZalmeMex.Entry.EntFloatKCf(dev, "lat", 0.0f, -90.0f, 90.0f, "");
      Longitude = new ZalmeMex.Entry.EntFloatKCf(dev, "long", 0.0f, -180.0f, 180.0f, "");
      Altitude = new ZalmeMex.Entry.EntFloatKCf(dev, "alti", 0.0f, -6000, 100000, "");

    }

    public void ResetToDefault()
    {
      Latitude.Value = 0.0f;
      Longitude.Value = 0.0f;
      Altitude.Value = 0.0f;
    }

    private void RefreshUrlForGoogleMap()
    {
      // A coordinate within 0.01 of zero counts as unset, so the default 0,0 or any point on the
      // equator yields an empty link.
      if (Math.Abs(Latitude.Value) < 0.01f || Math.Abs(Longitude.Value) < 0.01f)
      {
        _urlForGoogleMap = "";
        return;
      }

      string lati = this.Latitude.ValueString;
      string longi = this.Longitude.ValueString;


      // Each coordinate's ValueString is placed twice; separators are written entity-escaped as
      // "&amp;".
      _urlForGoogleMap = "http://maps.google.com/maps?f=q&amp;hl=fr&amp;q=" + lati + "," + longi + "&amp;ie=UTF8&amp;ll=" + lati + "," + longi + "+&amp;spn=0.01965,0.057206&amp;z=15&amp;om=1";
    }

    public string UrlForGoogleMap
    {
      get
      {
        // Rebuilt on every read, so the link follows the current coordinates.
        RefreshUrlForGoogleMap();
        return _urlForGoogleMap;
      }
    }
  }
}
