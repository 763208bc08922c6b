/*
 * Parses a request's query values into filters for listing equipment elements. The constructor
 * reads `info.Hash` and builds one `ElementFilter` per table named in `Tables`, plus optional
 * group, subgroup and name-pattern restrictions. `ElementFilter.Match` then decides whether an
 * element passes on its id, and the outer `Match` decides on its group, subgroup and name. A null
 * list or empty pattern means that criterion is not applied. The outer `Match` does not consult
 * `ElementFilters`, so the two checks are applied separately.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Helpers;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;
// ReSharper disable UnusedVariable

namespace ZalmeMex.WebSrv
{
    public class InfoFilteringElem
    {
        /// <summary>
        /// Accepted group names; null means every group passes. The constructor fills it only from
        /// `info.Group`, so it holds at most one entry.
        /// </summary>
        public List<string> Groups;
        /// <summary>
        /// Accepted subgroup names; null means every subgroup passes. The constructor fills it only
        /// from `info.Subgroup`, so it holds at most one entry.
        /// </summary>
        public List<string> Subgroups;

        /// <summary>
        /// SQL LIKE pattern matched against the element name; null or empty disables the check.
        /// </summary>
        public string NamePattern;

        /// <summary>
        /// Whether the elements themselves are listed, or only their groups and subgroups (read by
        /// JsonSiteApi).
        /// </summary>
        public bool Elements = true;

        /// <summary>
        /// Id filter for one table, parsed from a query value that is either "true", "active_only",
        /// a comma list of ids, or a range "from-to" with an optional ":step:remainders" suffix.
        /// </summary>
        public class ElementFilter
        {
            /// <summary>
            /// Raw query value, kept as given.
            /// </summary>
            public string Filter;
            /// <summary>
            /// Holds plain ids in the comma form, but remainders modulo `Step` in the
            /// "from-to:step:list" form.
            /// </summary>
            public List<uint> Ids;
            /// <summary>
            /// FromId and ToId stay at -1 unless a range is parsed, and `Match` treats the range as
            /// set only when both are positive.
            /// </summary>
            public int FromId = -1;
            public int ToId = -1;
            /// <summary>
            /// Modulus for the remainder list; 0 means the remainder test rejects every element
            /// inside the range.
            /// </summary>
            public uint Step;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ElementFilter(string str)
            {
                Filter = str;
                // "active_only" and "true" both leave `Ids` null and the range unset, so `Match`
                // accepts every element.
                if (str.ToLower() == "active_only")
                {
                    return;
                }

                if (str.ToLower() != "true")
                {
                    // A dash selects the range form; anything else is read as a comma list of ids.
                    if (str.IndexOf("-", System.StringComparison.Ordinal) != -1)
                    {
                        // Example: "10-20:5:0,2" splits into "10-20", "5" and "0,2".
                        string[] items = str.Split(':');
                        string[] subItems = items[0].Split('-');
                        // Malformed ranges such as "1-2-3" leave the range unset and `Ids` null,
                        // which makes the filter accept everything.
                        if (subItems.Length != 2)
                        {
                            return;
                        }
                        SomeFunctions.TryParseAndWriteInt(subItems[0], ref FromId, false, 1, Int32.MaxValue);
                        SomeFunctions.TryParseAndWriteInt(subItems[1], ref ToId, false, 1, Int32.MaxValue);

                        // Step and remainders are read only when exactly three colon-separated
                        // parts are present; "10-20:5" keeps just the range.
                        if (items.Length == 3)
                        {
                            SomeFunctions.TryParseAndWriteUInt(items[1], ref Step, 1, Int32.MaxValue);
                            string[] lstItems = items[2].Split(',');
                            // Split always returns at least one element, so the list is always
                            // created. Entries that fail to parse are skipped, so the list can end
                            // up empty.
                            if (lstItems.Length > 0)
                            {
                                Ids = new List<uint>();
                            }

                            foreach (string substr in lstItems)
                            {
                                uint id = 0;
                                bool ok = SomeFunctions.TryParseAndWriteUInt(substr, ref id, 0, uint.MaxValue);
                                if (ok)
                                {
                                    Ids.Add(id);
                                }
                            }
                        }
                    }
                    else
                    {
                        string[] items = str.Split(',');
                        if (items.Length > 0)
                        {
                            Ids = new List<uint>();
                        }

                        // Example: "3,x,7" gives `Ids` {3, 7}, because "x" fails to parse and is
                        // dropped.
                        foreach (string substr in items)
                        {
                            uint id = 0;
                            bool ok = SomeFunctions.TryParseAndWriteUInt(substr, ref id, 0, uint.MaxValue);
                            if (ok)
                            {
                                Ids.Add(id);
                            }
                        }
                    }
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool Match(IElementId element)
            {
                // Inside a parsed range, an absent or empty remainder list accepts the element.
                // Otherwise the offset from `FromId` is reduced modulo `Step`. Example: with
                // "10-20:5:0,2", id 17 gives (17-10)%5 = 2, which is listed, so the element
                // matches. Id 13 gives 3, which is not listed, so it does not match.
                if (FromId > 0 && ToId > 0 &&
                    element.Id >= FromId && element.Id <= ToId)
                {
                    if (Ids == null || Ids.Count == 0)
                    {
                        return true;
                    }
                    if (Step == 0)
                    {
                        return false;
                    }
                    uint rem = (uint)(element.Id - FromId) % Step;
                    return Ids.Contains(rem);
                }
                // Outside the range, or when no range was parsed, the decision falls to the id
                // list: a null list accepts everything, otherwise only listed ids pass.
                if (Ids == null)
                {
                    return true;
                }
                if (Ids.Contains(element.Id))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Per-table id filters keyed by table name. A table absent from the dictionary was not
        /// requested.
        /// </summary>
        public Dictionary<InternalStr, ElementFilter> ElementFilters;

        /// <summary>
        /// Tables whose query key is looked up by the constructor, in this order.
        /// </summary>
        public static List<InternalStr> Tables = new List<InternalStr>
        { InternalStr.Description,
          InternalStr.Alarm, 
          InternalStr.Data, 
          InternalStr.Event,
          InternalStr.Config,
          InternalStr.Control
        };

        /*
         * name_pattern=
           description       alarm        data        event       config   control
           description=     alarm=        data=        event=      config=  control=

           all=true / all=active_only
           &site=true&description=true&description=true&alarm=true&data=2&event=2-10


         */

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SuppressMessage("ReSharper", "ReturnTypeCanBeNotNullable")]
        public bool Match<T>(T element) where T : IElementNameGroupSubGroup, IElementId
        {
            // Each criterion rejects on its own; an element passes only when none of them rejects
            // it.
            if (Groups != null)
            {
                if (!Groups.Contains(element.Group))
                {
                    return false;
                }
            }
            if (Subgroups != null)
            {
                if (!Subgroups.Contains(element.Subgroup))
                {
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(NamePattern))
            {
                if (!SqlLikeStringUtilities.SqlLike(NamePattern, element.Name))
                {
                    return false;
                }
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public InfoFilteringElem(InfoForResponseGeneration info)
        {
            ElementFilters = new Dictionary<InternalStr, ElementFilter>();

            if (info.Hash.ContainsKey("name_pattern"))
            {
                NamePattern = (string)info.Hash["name_pattern"];
            }
            // When "all" is present its value is not read, so "all=active_only" builds the same
            // "true" filters as "all=true", and any per-table keys are then ignored.
            if (info.Hash.ContainsKey("all"))
            {
                foreach (InternalStr table in Tables)
                {
                    ElementFilters.Add(table, new ElementFilter("true"));
                }
            }
            else
            {
                foreach (InternalStr table in Tables)
                {
                    // Only tables named in the request get a filter; a table left out has no entry
                    // at all.
                    if (info.Hash.ContainsKey(table.Str))
                    {
                        string str = (string) info.Hash[table.Str];
                        ElementFilters.Add(table, new ElementFilter(str));
                    }
                }
            }

            // Empty strings are treated like absent ones, leaving the list null so the group check
            // is not applied.
            if (!string.IsNullOrEmpty(info.Group))
            {
                Groups = new List<string> {info.Group};
            }
            if (!string.IsNullOrEmpty(info.Subgroup))
            {
                Subgroups = new List<string> {info.Subgroup};
            }
        }
    }
}
