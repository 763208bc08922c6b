/*
 * Lifecycle contracts for program features. Each feature has a name and shared globals, is
 * initialized through InitFeatureAndSetDone, receives AfterAllFeaturesStarted, and can be stopped.
 * InitDone and OnAllFeaturesStartedDone report the two stages. An extender initializes features
 * from the globals.
 */
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Feature
{
	public interface ICompasFeature
	{
		CompasGlobals CompasGlobals { get; }

		string FeatureName { get; }

		bool InitDone { get; }

		bool OnAllFeaturesStartedDone { get; }

		bool IsExtensionFeature { get; set; }

		string ExtensionArguments { get; set; }

		void AfterAllFeaturesStarted();

		void InitFeatureAndSetDone();

		void Stop();

		string GetFeatureInfoString();

		string GetFeatureContentString();
	}

	public interface ICompasFeatureExtender
	{
		bool InitFeatures(CompasGlobals compasGlobals);

		CompasGlobals CompasGlobals { get; }
	}
}
