using ZalmeMex.EquipmentBase;
using static ZalmeMex.EquipmentBase.EquApi;
using ZalmeMex.Features.WebSrv;

namespace ZalmeMex.Equipments.Extensions
{
	/// <summary>
	/// Turns an equipment path taken from a web request into a Target.
	/// </summary>
	public static class SiteExtension
	{
		public static Target ParseEquipmentPath(this Site site, string path)
		{
			var target = new Target();
			// Decodes before splitting, so an encoded '/' (%2F) also becomes a separator.
			path = HttpUtility.UrlDecode(path);
			site.DecodePath(path.Split('/'), target);

			return target;
		}

	}
}
