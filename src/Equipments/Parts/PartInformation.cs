/*
 * Keeps a static catalogue of five part descriptors, each with a display name, a short name, a tag
 * and a PartTypeEnum type, filled once by the static constructor. Lookups by tag or by enum scan
 * that list and match TagName, which is always the enum's ToString text, so both routes find the
 * same entry. The Info properties are shortcuts over that lookup, and == compares descriptors by
 * their three strings.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Equipments.Parts
{
    public class PartInformation
    {
        public static List<PartInformation> ListOfInfo;
        public readonly string Shortname = "none";
        public readonly string TagName;
        public readonly string DisplayName;
        public readonly PartTypeEnum Type;

		/// <summary>
		/// The shunt descriptor is stored under PartTypeEnum.start, so this looks up the "start"
		/// tag.
		/// </summary>
		public static PartInformation InfoShunt { get { return FindPartInformation(PartTypeEnum.start); } }
		public static PartInformation InfoLvd { get { return FindPartInformation(PartTypeEnum.lvd); } }
		public static PartInformation InfoBus { get { return FindPartInformation(PartTypeEnum.bus); } }
		public static PartInformation InfoBattery { get { return FindPartInformation(PartTypeEnum.battery); } }
        public static PartInformation InfoTemperatureSensor { get { return FindPartInformation(PartTypeEnum.temperatureSensor); } }

        /// <summary>
        /// This order is the scan order of FindPartInformation, so if two entries shared a tag the
        /// first one would be returned.
        /// </summary>
        static PartInformation()
        {
            ListOfInfo = new List<PartInformation>();
            ListOfInfo.Add(new PartInformation("Bus", "bus", PartTypeEnum.bus));
            ListOfInfo.Add(new PartInformation("Lvd", "lvd", PartTypeEnum.lvd));
            ListOfInfo.Add(new PartInformation("Shunt", "shunt", PartTypeEnum.start));
            ListOfInfo.Add(new PartInformation("Battery", "batt", PartTypeEnum.battery));
            ListOfInfo.Add(new PartInformation("TemperatureSensor", "tempSens", PartTypeEnum.temperatureSensor));
        }

        /// <summary>
        /// TagName comes from the enum name rather than a parameter, so tag lookups follow the
        /// PartTypeEnum names.
        /// </summary>
        public PartInformation(string displayName, string shortName, PartTypeEnum type)
        {
            DisplayName = displayName;
            TagName = type.ToString();
            Shortname = shortName;
            Type = type;
        }

        /// <summary>
        /// Copies the four fields of an existing descriptor; the copy is not added to ListOfInfo.
        /// </summary>
        public PartInformation(PartInformation oldPartInfo)
        {
            DisplayName = oldPartInfo.DisplayName;
            TagName = oldPartInfo.TagName;
            Shortname = oldPartInfo.Shortname;
            Type = oldPartInfo.Type;
        }

        /// <summary>
        /// Does a linear scan with ordinal string equality, and an unknown tag throws
        /// ApplicationException instead of returning null, so callers must pass a known tag.
        /// </summary>
        public static PartInformation FindPartInformation(string tag)
        {
            foreach (var pi in ListOfInfo)
            {
                if (pi.TagName == tag)
                {
                    return pi;
                }
            }
            throw new ApplicationException("Incorrect parameter in method call FindPartInformation(tag)");
        }

        public static PartInformation FindPartInformation(PartTypeEnum typeEnum)
        {
            return FindPartInformation(typeEnum.ToString());            
        }

        /// <summary>
        /// Returns the tags in a fixed order that differs from ListOfInfo, with start first and bus
        /// third.
        /// </summary>
        public static String[] GetArrayOfPartNames()
        {
            return new string[]
			{
				PartTypeEnum.start.ToString(),
				PartTypeEnum.lvd.ToString(),
				PartTypeEnum.bus.ToString(),
				PartTypeEnum.battery.ToString(),
                PartTypeEnum.temperatureSensor.ToString(),
			};
        }

        /// <summary>
        /// Only DisplayName, TagName and Shortname are compared, not Type; two nulls are equal
        /// through ReferenceEquals, and a single null gives false.
        /// </summary>
        public static bool operator ==(PartInformation left, PartInformation right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }
            if (left.DisplayName != right.DisplayName)
            {
                return false;
            }
            if (left.TagName != right.TagName)
            {
                return false;
            }
            if (left.Shortname != right.Shortname)
            {
                return false;
            }
            return true;
        }

        public static bool operator !=(PartInformation left, PartInformation right)
        {
            return !(left == right);
        }


    }
}
