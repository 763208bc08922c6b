/*
 * A Pms feature with a name, short and detailed descriptions, enabled and internal-only flags, a
 * maturity and a licence. It is initialized with its manager, then started and stopped.
 */
using ZalmeMex.Equipments;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Strings;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Pms
{
	public interface IPmsFeature
	{
		string Name { get; }

		string DescriptionSummary { get; }

		string DescriptionDetail { get; }

		bool Enabled { get; }

		bool InternalOnly { get; }

		void Init(IPmsManager pmsMgr);

		void StopFeature();

		bool StartFeature();

		LicInfo RequiredLicence();

		DevMaturity Maturity { get; }
	}
}
