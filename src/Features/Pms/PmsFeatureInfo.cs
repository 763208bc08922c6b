// ReSharper disable once CheckNamespace
namespace ZalmeMex.Features.Pms
{
    /// <summary>
    /// Snapshot of one feature's state, copied once at construction for listing. Later changes to
    /// the feature, such as being started or stopped, do not show up here. Only the two description
    /// properties stay writable afterwards.
    /// </summary>
    public class PmsFeatureInfo
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }
        private string _descriptionSummary;

        public string DescriptionSummary
        {
            get { return _descriptionSummary; }
            set { _descriptionSummary = value; }
        }
        private string _descriptionDetail;

        public string DescriptionDetail
        {
            get { return _descriptionDetail; }
            set { _descriptionDetail = value; }
        }
        private bool _internalOnly;

        public bool InternalOnly
        {
            get { return _internalOnly; }
            private set { _internalOnly = value; }
        }
        private bool _enabled;

        public bool Enabled
        {
            get { return _enabled; }
            private set { _enabled = value; }
        }
        private string _requiredLicenceName;

        public string RequiredLicenceName
        {
            get { return _requiredLicenceName; }
            private set { _requiredLicenceName = value; }
        }
        private string _maturity;

        public string Maturity
        {
            get { return _maturity; }
            private set { _maturity = value; }
        }

        /// <summary>
        /// A null Maturity becomes an empty string. RequiredLicence() is expected to return a
        /// licence, whose Name is copied.
        /// </summary>
        public PmsFeatureInfo(IPmsFeature pmsFeature)
        {
            Name = pmsFeature.Name;
            DescriptionSummary = pmsFeature.DescriptionSummary;
            DescriptionDetail = pmsFeature.DescriptionDetail;
            InternalOnly = pmsFeature.InternalOnly;
            // Enabled is captured as it is at this moment, so a list built before a settings
            // change shows the old on/off state.
            Enabled = pmsFeature.Enabled;
            RequiredLicenceName = pmsFeature.RequiredLicence().Name;
            Maturity = (pmsFeature.Maturity == null ? "" : pmsFeature.Maturity.Name);
        }
    }
}
