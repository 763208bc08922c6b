/*
 * Holds one emulated site's id, name, devices summary, feature pack and device-creation callback,
 * and the constructor registers the new instance in the caller's dictionary under its id.
 */
using System.Collections.Generic;

using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.Site
{
    public class SiteEmulationInfo
    {
        public readonly uint Id;
        public readonly string Name;
        public readonly string DevicesSummary;
        public Monitoring.FeaturesHelpers.FeaturePack FeaturesPack;
        public delegate void CreateDevicesFunction();
        public readonly CreateDevicesFunction CreateDevicesFunct;

        public SiteEmulationInfo(Dictionary<uint, SiteEmulationInfo> dico, uint id, string name, string devicesSummary, CreateDevicesFunction createDevicesFunction)
        {
            Id = id;
            Name = name;
            DevicesSummary = devicesSummary;
            // Dictionary.Add throws on a duplicate key, so each id can be registered only once per
            // dictionary.
            dico.Add(Id, this);
            CreateDevicesFunct = createDevicesFunction;
        }
    }
}
