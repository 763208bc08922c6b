/*
 * One set of settings for a power converter: over-voltage limit, input shutdown and restart
 * voltages, start delay and a current-limit flag. The three static properties give the default,
 * minimum and maximum sets for the 48-to-24 profile. Each get builds a new object, so changing it
 * does not affect other callers.
 */
using System.Runtime.CompilerServices;

namespace ZalmeMex.Models
{
	public class ConfigConverters
	{
		public float OVP;
		public float InputVoltageShutdown;
		public float InputVoltageRestart;
		public uint StartDelay;
		public bool CurrentLimitEnable;
		public ConfigConverters(float ovp, float inputVoltageShutdown, float inputVoltageRestart, uint startDelay, bool currentLimitEnable)
		{
			OVP = ovp;
			InputVoltageShutdown = inputVoltageShutdown;
			InputVoltageRestart = inputVoltageRestart;
			StartDelay = startDelay;
			CurrentLimitEnable = currentLimitEnable;
		}
		public static ConfigConverters Converter48to24Config
		{
			get
			{
				// Each default lies within the Min and Max sets. For example, OVP 28.5 sits
				// between 24.5 and 29.5.
				return new ConfigConverters(28.5f, 40f, 50f, 1u, false);
			}
		}
		public static ConfigConverters Converter48to24ConfigMin
		{
			get
			{
				return new ConfigConverters(24.5f, 40f, 42f, 1u, false);
			}
		}
		public static ConfigConverters Converter48to24ConfigMax
		{
			get
			{
				return new ConfigConverters(29.5f, 48f, 54f, 10u, true);
			}
		}
	}
}
