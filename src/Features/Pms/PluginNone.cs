/*
 * Plugin named "None" that brings in no features. PmsMgr registers it first and uses it as the
 * default selection value.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace ZalmeMex.Features.Pms
{
    public class PluginNone : Plugin
    {
        public PluginNone() : base("None")
        {
        }

        public override List<string> AssociatedPmsFeatureNames
        {
            get { return new List<string>(); }
        }
    }
}
