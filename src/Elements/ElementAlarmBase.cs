/*
 * Holds one alarm's settings: id, name, group, subgroup, severity type and level, relay number,
 * and set and clear delays. The Set* methods take text input, check it and return Ok or
 * BadArgument. On BadArgument the field keeps its old value. AddXMLText writes the current
 * settings as a single "alarm" element with one attribute per setting. The translatable-text
 * pointers and the plain strings are kept in step by the pointer setters, which copy the pointer's
 * text into Name, Group or Subgroup.
 */
using System;
using System.Xml;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// All fields are public or have plain accessors, so the string setters below are the only
    /// place where values are range-checked.
    /// </summary>
    public class ElementAlarmBase : IElementNameGroupSubGroup, IElementId
    {
        /// <summary>
        /// Backing fields that are passed by ref to ElementStrPtr.Of. Each pointer setter stores
        /// the given pointer here and copies its text into the matching plain string, or null when
        /// the pointer is null.
        /// </summary>
        private Features.Strings.IStrPtr _namePtr, _groupPtr, _subgroupPtr;

        /// <summary>
        /// The name, group and subgroup as translatable texts; setting one sets the text.
        /// </summary>
        public Features.Strings.IStrPtr NamePtr { get { return ElementStrPtr.Of(Name, ref _namePtr); } set { _namePtr = value; Name = value == null ? null : value.Str; } }
        /// <summary>
        /// GroupPtr and SubgroupPtr use the same pattern as NamePtr, so assigning a null pointer
        /// also clears Group or Subgroup.
        /// </summary>
        public Features.Strings.IStrPtr GroupPtr { get { return ElementStrPtr.Of(Group, ref _groupPtr); } set { _groupPtr = value; Group = value == null ? null : value.Str; } }
        public Features.Strings.IStrPtr SubgroupPtr { get { return ElementStrPtr.Of(Subgroup, ref _subgroupPtr); } set { _subgroupPtr = value; Subgroup = value == null ? null : value.Str; } }

        /// <summary>
        /// Group, subgroup and name joined by spaces (an empty group or subgroup is left out).
        /// </summary>
        public string GroupSubgroupNameConcat
        {
            get { return ElementStrPtr.GroupSubgroupName(Group, Subgroup, Name); }
        }

        /// <summary>
        /// severity_type
        /// </summary> 
        public SomeEnum.SeverityType SeverityType;

        /// <summary>
        /// severity_level
        /// </summary> 
        public int SeverityLevel;

        /// <summary>
        /// RelayNumber
        /// </summary> 
        public int RelayNumber;

        /// <summary>
        /// DelaySet
        /// </summary> 
        public int DelaySet = 5;

        /// <summary>
        /// DelayClear
        /// </summary> 
        public int DelayClear = 2;

        #region Implementation of IElementId
        
        private uint _id;
        public uint Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// _name backs both Name and CustomName, so setting either one changes what the other
        /// returns.
        /// </summary>
        private string _name;
        /// <summary>
        /// The name the user gives the alarm (its Name).
        /// </summary>
        public string CustomName
        {
            get { return Name; }
            set { Name = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        #endregion Implementation of IElementId

        #region Implementation of IElementNameGroupSubGroup

        /// <summary>
        /// Fixed tag, the same element name that AddXMLText writes.
        /// </summary>
        public string ElementName { get { return "alarm"; } }

        public string GroupNameConcat
        {
            // Unlike GroupSubgroupNameConcat, this leaves out Subgroup and always inserts the
            // space. For example, an empty or null Group with Name "Pump" gives " Pump".
            get { return Group + " " + Name; }
        }

        private bool _disabled;
        public bool Disabled
        {
            get { return _disabled; }
            set { _disabled = value; }
        }

        private string _grp;
        public string Group
        {
            get { return _grp; }
            set { _grp = value; }
        }

        private string _subgrp;
        public string Subgroup
        {
            get { return _subgrp; }
            set { _subgrp = value; }
        }

        #endregion // Implementation of IElementNameGroupSubGroup

        /// <summary>
        /// Severity, relay number and delays keep their field defaults: relay 0, level 0, set delay
        /// 5, clear delay 2.
        /// </summary>
        public ElementAlarmBase(uint anid, string name)
        {
            Id = anid;
            Name = name;
        }

        public ElementAlarmBase()
        {
        }
        

        /// <summary>
        /// Compares asev exactly (ordinal, case-sensitive) with the text SeverityTypeToString gives
        /// for each of the six severities. When nothing matches, SeverityType is left unchanged and
        /// BadArgument is returned.
        /// </summary>
        public SomeEnum.SetValueCode SetSeverityType(string asev)
        {
            if (asev == SomeEnum.SeverityTypeToString(SomeEnum.SeverityType.Critical)) SeverityType = SomeEnum.SeverityType.Critical;
            else if (asev == SomeEnum.SeverityTypeToString(SomeEnum.SeverityType.Major)) SeverityType = SomeEnum.SeverityType.Major;
            else if (asev == SomeEnum.SeverityTypeToString(SomeEnum.SeverityType.Minor)) SeverityType = SomeEnum.SeverityType.Minor;
            else if (asev == SomeEnum.SeverityTypeToString(SomeEnum.SeverityType.Warning)) SeverityType = SomeEnum.SeverityType.Warning;
            else if (asev == SomeEnum.SeverityTypeToString(SomeEnum.SeverityType.None)) SeverityType = SomeEnum.SeverityType.None;
            else if (asev == SomeEnum.SeverityTypeToString(SomeEnum.SeverityType.Disabled)) SeverityType = SomeEnum.SeverityType.Disabled;
            else return SomeEnum.SetValueCode.BadArgument;
            return SomeEnum.SetValueCode.Ok;
        }
        /// <summary>
        /// Accepts a decimal integer from 0 to 9. For example, "7" sets level 7, while "10", "-1"
        /// or "abc" return BadArgument and leave SeverityLevel unchanged.
        /// </summary>
        public SomeEnum.SetValueCode SetSeverityLevel(string asev)
        {
            // Int32.Parse throws on null, non-numeric or overflowing text; the catch turns every
            // such case into BadArgument.
            try
            {
                int b = Int32.Parse(asev);
                if ((b >= 0) && (b < 10))
                {
                    SeverityLevel = b;
                    return SomeEnum.SetValueCode.Ok;
                }
                else
                    return SomeEnum.SetValueCode.BadArgument;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Same parse-and-range pattern as SetSeverityLevel, with the allowed range 0 to 4. For
        /// example, "5" is rejected.
        /// </summary>
        public SomeEnum.SetValueCode SetRelayNumber(string asev)
        {
            try
            {
                int b = Int32.Parse(asev);
                if ((b >= 0) && (b < 5))
                {
                    RelayNumber = b;
                    return SomeEnum.SetValueCode.Ok;
                }
                else
                    return SomeEnum.SetValueCode.BadArgument;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Accepts 0 to 9999, so "10000" returns BadArgument and DelaySet keeps its previous value,
        /// which starts at 5.
        /// </summary>
        public SomeEnum.SetValueCode SetSetDelay(string setdelay)
        {
            try
            {
                int b = Int32.Parse(setdelay);
                if ((b >= 0) && (b < 10000))
                {
                    DelaySet = b;
                    return SomeEnum.SetValueCode.Ok;
                }
                else
                    return SomeEnum.SetValueCode.BadArgument;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Same check as SetSetDelay, applied to DelayClear, which starts at 2.
        /// </summary>
        public SomeEnum.SetValueCode SetClearDelay(string cleardelay)
        {
            try
            {
                int b = Int32.Parse(cleardelay);
                if ((b >= 0) && (b < 10000))
                {
                    DelayClear = b;
                    return SomeEnum.SetValueCode.Ok;
                }
                else
                    return SomeEnum.SetValueCode.BadArgument;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Writes the attributes in this order: id, name, optional group and subgroup, then
        /// severity_type, severity_level, set_delay, clear_delay and relay_number. Numbers are
        /// formatted with CompasStaticVars.TheCultureInfo rather than the thread's culture.
        /// </summary>
        public void AddXMLText(XmlWriter xmlwriter)
        {
            xmlwriter.WriteStartElement("alarm");

            xmlwriter.WriteStartAttribute("id");
            xmlwriter.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("name");
            xmlwriter.WriteString(Name);
            xmlwriter.WriteEndAttribute();

            // Group and subgroup are written only when they differ from the empty string, so an
            // empty value produces no attribute.
            if (Group != "")
            {
                xmlwriter.WriteStartAttribute("group");
                xmlwriter.WriteString(Group);
                xmlwriter.WriteEndAttribute();
            }

            if (Subgroup != "")
            {
                xmlwriter.WriteStartAttribute("subgroup");
                xmlwriter.WriteString(Subgroup);
                xmlwriter.WriteEndAttribute();
            }

            xmlwriter.WriteStartAttribute("severity_type");
            // Written as the same text that SetSeverityType compares against, so any of its six
            // severities can be read back through that setter.
            xmlwriter.WriteString(SomeEnum.SeverityTypeToString(SeverityType));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("severity_level");
            xmlwriter.WriteString(SeverityLevel.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("set_delay");
            xmlwriter.WriteString(DelaySet.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("clear_delay");
            xmlwriter.WriteString(DelayClear.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("relay_number");
            xmlwriter.WriteString(RelayNumber.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteEndElement();
        }
    }

}
