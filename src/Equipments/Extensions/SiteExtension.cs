using System.Web;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.WebSrv;

namespace ZalmeMex.Equipments.Extensions
{
	/// <summary>
	/// Turns an equipment path taken from a web request into the equipment, type, id and text it names.
	/// </summary>
	public static class SiteExtension
	{
		public static Equipment.EquTypeIdTxt ParseEquipmentPath(this Site site, string path)
		{
			var target = new Equipment.EquTypeIdTxt();
			// Decodes before splitting, so an encoded '/' (%2F) also becomes a separator.
			path = HttpUtility.UrlDecode(path);
			site.DecodePath(path.Split('/'), target);

			return target;
		}

	}
}
