using ZalmeMex.Features.Content;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Feature
{
    /// <summary>
    /// Base of one feature of the controller: it is initialised once (InitFeatureAndSetDone), told
    /// when every feature is up (AfterAllFeaturesStarted) and stopped at the end. Each feature may
    /// keep its own log (InitLogger, Logger).
    /// </summary>
    public abstract class CompasFeature : ICompasFeature, IHaveMyLogger
    {
        private readonly CompasGlobals _compasGlobals;
        private readonly string _featureName;
        private CircularLog _logger;

        /// <summary>
        /// Features this one needs; they are initialised before it.
        /// </summary>
        public readonly CompasFeature[] Dependencies;

        protected CompasFeature(CompasGlobals compasGlobals, string featureName, CompasFeature[] dependencies)
        {
            _compasGlobals = compasGlobals;
            _featureName = featureName;
            Dependencies = dependencies;
        }

        protected CompasFeature(CompasGlobals compasGlobals, string featureName)
            : this(compasGlobals, featureName, null)
        {
        }

        public CompasGlobals CompasGlobals
        {
            get { return _compasGlobals; }
        }

        public string FeatureName
        {
            get { return _featureName; }
        }

        public bool InitDone { get; private set; }

        public bool OnAllFeaturesStartedDone { get; private set; }

        public bool IsExtensionFeature { get; set; }

        public string ExtensionArguments { get; set; }

        /// <summary>
        /// The licence the feature is sold under (SynenoMgr and GalrotecMgr set it); nothing of this
        /// version reads it, so it opens or closes nothing.
        /// </summary>
        public ZalmeMex.Features.License.LicInfo RequiredLicense { get; protected set; }

        /// <summary>
        /// Until InitLogger is called, the feature logs under its own name with room for 100
        /// entries.
        /// </summary>
        public CircularLog Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new CircularLog(_featureName, 100);
                }
                return _logger;
            }
        }

        /// <summary>
        /// Registers a web route of this feature with the content manager; the route is returned, so
        /// that its description can follow (WithInfo).
        /// </summary>
        protected HttpRoute AddRoute(HttpRoute route, ContentMgr.ProcessRequestDelegate processRequestDelegate)
        {
            CompasGlobals.ContentMgr.AddRouteToDico(route, processRequestDelegate);
            return route;
        }

        /// <summary>
        /// Registers a virtual file of this feature whose text the delegate writes.
        /// </summary>
        protected HttpRoute AddVirtualFileWithInfo(string vfile, ContentMgr.StringBuilderFromInfoDelegate strBuildFromInfo)
        {
            return CompasGlobals.ContentMgr.AddVirtualFileStringBuilder(vfile, strBuildFromInfo);
        }

        /// <summary>
        /// Registers a virtual file of this feature whose text the delegate writes, with no request
        /// information.
        /// </summary>
        protected HttpRoute AddVirtualFileSimple(string vfile, ContentMgr.StringBuilderDelegate strBuild)
        {
            return AddRoute(HttpRoute.Get("", vfile), httpReq => ContentMgr.ProcessStringBuilderFromInfo(httpReq, strBuild));
        }

        protected void InitLogger(string name, int size)
        {
            _logger = new CircularLog(name, size);
        }

        /// <summary>
        /// What the feature does, for the feature list; a feature that gives none has an empty one.
        /// </summary>
        public virtual string FeatureDescription()
        {
            return "";
        }

        protected virtual void InitFeature()
        {
        }

        protected virtual void OnAllFeaturesStarted()
        {
        }

        protected virtual void StopFeature()
        {
        }

        /// <summary>
        /// Runs InitFeature once; dependencies not yet initialised are initialised first.
        /// </summary>
        public void InitFeatureAndSetDone()
        {
            if (InitDone)
            {
                return;
            }
            if (Dependencies != null)
            {
                foreach (CompasFeature dependency in Dependencies)
                {
                    if (dependency != null)
                    {
                        dependency.InitFeatureAndSetDone();
                    }
                }
            }
            InitFeature();
            InitDone = true;
        }

        public void AfterAllFeaturesStarted()
        {
            if (OnAllFeaturesStartedDone)
            {
                return;
            }
            OnAllFeaturesStarted();
            OnAllFeaturesStartedDone = true;
        }

        public virtual void Stop()
        {
            StopFeature();
        }

        public string GetFeatureInfoString()
        {
            return _featureName + ": " + FeatureDescription();
        }

        public string GetFeatureContentString()
        {
            var text = new System.Text.StringBuilder();
            Logger.AppendTextDebug(text);
            return text.ToString();
        }
    }
}
