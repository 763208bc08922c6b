/*
 * Base for power-management features that PmsMgr turns on and off. Init must run before
 * StartFeature, because the licence check reads the licence through Es, which goes through the
 * stored manager. StartFeature runs Start and sets Enabled only when the licence holds the option
 * from RequiredLicence. StopFeature always calls Stop and then clears Enabled.
 */
using ZalmeMex.Equipments;
using ZalmeMex.Features.License;
using ZalmeMex.Products;

// ReSharper disable once CheckNamespace
namespace ZalmeMex.Features.Pms
{
    public abstract class PmsFeature : IPmsFeature
    {
        private string _name;
        protected IPmsManager PmsMgr;

        private bool _enabled;

        public bool Enabled
        {
            get { return _enabled; }
            protected set { _enabled = value; }
        }

        private bool _internalOnly;

        public bool InternalOnly
        {
            get { return _internalOnly; }
            protected set { _internalOnly = value; }
        }

        public string Name { get { return _name; } }

        protected PmsFeature(string name)
        {
            _name = name;
        }

        public void Init(IPmsManager pmsMgr)
        {
            PmsMgr = pmsMgr;
        }

        public virtual LicInfo RequiredLicence()
        {
            return LicInfo.Basic;
        }

        public void StopFeature()
        {
            Stop();
            Enabled = false;
        }
        public bool StartFeature()
        {
            // A refused licence leaves Enabled false and returns false. PmsMgr ignores this
            // result, so the feature just stays off until the list is processed again.
            if (Es.CompasMonitoringGlobals.MyLicense.HasOption(RequiredLicence()))
            {
                Start();
                Enabled = true;
                return true;
            }
            return false;
        }
        public EnergySystem Es { get { return PmsMgr.Es; } }
        public abstract void Start();
        public abstract void Stop();
        public abstract DevMaturity Maturity { get;  }
        public abstract string DescriptionSummary { get; }
        public virtual string DescriptionDetail
        {
            get { return string.Empty; }
        }
    }
}
