/*
 * Pairs a name with two factory delegates, one for the feature and one for its information. The
 * constructor only stores them, and nothing is invoked until a caller calls the delegates.
 */
using ZalmeMex.Features.Feature;

namespace ZalmeMex.Features.Feature
{
    public class ExtensionFeatureHolder
    {
        public string Name;
        public delegate ICompasFeature DelGetFeature();
        public DelGetFeature GetFeature;
        public delegate CompasFeatureInformation DelGetFeatureInformation();
        public DelGetFeatureInformation GetFeatureInformation;



        public ExtensionFeatureHolder(string name, DelGetFeature getFeature, DelGetFeatureInformation getFeatureInformation)
        {
            Name = name;
            GetFeature = getFeature;
            GetFeatureInformation = getFeatureInformation;
        }
    }
}
