/*
 * Base for PMS plugins. It holds a name fixed at construction and an abstract list of the feature
 * names the plugin brings in. Its licence requirement defaults to Basic, and subclasses may
 * override it.
 */
using System.Collections.Generic;
using ZalmeMex.Features.License;
// ReSharper disable once CheckNamespace

namespace ZalmeMex.Features.Pms
{
    public abstract class Plugin : IPlugin
    {
        private string _name;
        public string Name { get { return _name; } }
        public abstract List<string> AssociatedPmsFeatureNames { get; }

        public Plugin(string name)
        {
            this._name = name;
        }

        public virtual LicInfo RequiredLicence()
        {
            return LicInfo.Basic;
        }
    }
}
