/*
 * A named plugin that lists the Pms feature names tied to it and states its required licence.
 */
using System.Collections.Generic;
using ZalmeMex.Equipments;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Pms
{
	public interface IPlugin
	{
		string Name { get; }

		List<string> AssociatedPmsFeatureNames { get; }

		LicInfo RequiredLicence();
	}
}
