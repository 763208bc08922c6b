using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Collections
{
	/// <summary>
	/// Elements of an equipment's tables picked for a page or an answer (a table filtered by group and subgroup, the
	/// last events ...), to be grouped by the sorted collections below.
	/// </summary>
	public class CollOfElementNameGroupSubGroup : List<IElementNameGroupSubGroup>
	{
		/// <summary>
		/// The elements of the equipment's tables that the given tables name, of that group and subgroup (an empty
		/// group or subgroup picks them all), table after table in the order description, alarm, event, data,
		/// configuration, control.
		/// </summary>
		public static CollOfElementNameGroupSubGroup FilterEquipmentElementBy(Equipment equ, string group, string subgroup, TablesToLookAt tables)
		{
			var result = new CollOfElementNameGroupSubGroup();
			AddEquipmentElementsTo(result, equ, group, subgroup, "", tables);
			return result;
		}

		/// <summary>
		/// As FilterEquipmentElementBy, for the equipment and all the equipment under it (each before its
		/// sub-equipment); a non-empty elementName keeps only the elements of that kind (IElementNameGroupSubGroup's
		/// ElementName).
		/// </summary>
		public static CollOfElementNameGroupSubGroup FilterEquipmentRecursiveElementBy(Equipment equ, string group, string subgroup, string elementName, TablesToLookAt tables)
		{
			var result = new CollOfElementNameGroupSubGroup();
			var all = new List<Equipment>();
			AddEquipmentRecursive(equ, all);
			foreach (Equipment e in all)
			{
				AddEquipmentElementsTo(result, e, group, subgroup, elementName, tables);
			}
			return result;
		}

		private static void AddEquipmentElementsTo(CollOfElementNameGroupSubGroup result, Equipment equ, string group, string subgroup, string elementName, TablesToLookAt tables)
		{
			var picked = new CollOfElementNameGroupSubGroup();
			if (tables.Description) picked.AddRange(equ.TableDescription.FilterBy(group, subgroup));
			if (tables.Alarm) picked.AddRange(equ.TableAlarm.FilterBy(group, subgroup));
			if (tables.Event) picked.AddRange(equ.TableEvent.FilterBy(group, subgroup));
			if (tables.Data) picked.AddRange(equ.TableData.FilterBy(group, subgroup));
			if (tables.Config) picked.AddRange(equ.TableConfig.FilterBy(group, subgroup));
			if (tables.Control) picked.AddRange(equ.TableControl.FilterBy(group, subgroup));
			foreach (var elem in picked)
			{
				if (string.IsNullOrEmpty(elementName) || elem.ElementName == elementName) result.Add(elem);
			}
		}

		/// <summary>
		/// Adds the equipment and all the equipment under it to the list, each before its sub-equipment.
		/// </summary>
		public static void AddEquipmentRecursive(Equipment equ, List<Equipment> list)
		{
			list.Add(equ);
			for (int i = 0; i < equ.ListOfSubEquipment.Count; i++)
			{
				AddEquipmentRecursive(equ.ListOfSubEquipment[i], list);
			}
		}

		/// <summary>
		/// Adds to the list the equipment of the tree under equ (equ included, at level 0; its sub-equipment at
		/// level 1 ...) down to the filter's EquMaxLevel, that pass the filter: of one of its EquTypes (tag names;
		/// none given: any type) and at or under its EquPath (none given: anywhere).
		/// </summary>
		public static void FilterAllEquipmentWithParameters(Equipment equ, InfoFilteringEqu filter, List<Equipment> list)
		{
			FilterAllEquipmentWithParameters(equ, filter, list, 0);
		}

		private static void FilterAllEquipmentWithParameters(Equipment equ, InfoFilteringEqu filter, List<Equipment> list, uint level)
		{
			if (level > filter.EquMaxLevel) return;
			bool typeOk = filter.EquTypes == null || filter.EquTypes.Contains(equ.StdInfo.TagName);
			string path = equ.GetAbolutePath();
			bool pathOk = string.IsNullOrEmpty(filter.EquPath) || path == filter.EquPath || path.StartsWith(filter.EquPath.TrimEnd('/') + "/", StringComparison.Ordinal);
			if (typeOk && pathOk) list.Add(equ);
			for (int i = 0; i < equ.ListOfSubEquipment.Count; i++)
			{
				FilterAllEquipmentWithParameters(equ.ListOfSubEquipment[i], filter, list, level + 1);
			}
		}

		/// <summary>
		/// Groups the elements by group; under each group one empty key, under it the subgroups (the empty
		/// subgroup included).
		/// </summary>
		public SortedK3CollOfElementNameGroupSubGroup GroupByGroupEmptySubGroup()
		{
			var result = new SortedK3CollOfElementNameGroupSubGroup();
			foreach (var elem in this)
			{
				IStrPtr group = SortedKeys.GroupOf(elem);
				if (!result.ContainsKey(group)) result.Add(group, new SortedK2CollOfElementNameGroupSubGroup());
				SortedK2CollOfElementNameGroupSubGroup k2 = result[group];
				if (!k2.ContainsKey(CStrApi.Empty)) k2.Add(CStrApi.Empty, new SortedK1CollOfElementNameGroupSubGroup());
				k2[CStrApi.Empty].AddElemUnder(SortedKeys.SubgroupOf(elem), elem);
			}
			return result;
		}

		/// <summary>
		/// Sorts events by how long ago they came (last hour, today, yesterday, last year, the years before), under
		/// one empty key; elements that are no events are left out.
		/// </summary>
		public SortedK2CollOfElementNameGroupSubGroup SortEventByTimePeriod()
		{
			var result = new SortedK2CollOfElementNameGroupSubGroup();
			var periods = new SortedK1CollOfElementNameGroupSubGroup();
			DateTime now = DateTime.Now;
			foreach (var elem in this)
			{
				var ev = elem as ElementEvent;
				if (ev == null) continue;
				IStrPtr period;
				if (now - ev.Time < TimeSpan.FromHours(1)) period = CStrGeneric.LastHour;
				else if (ev.Time.Date == now.Date) period = CStrGeneric.Today;
				else if (ev.Time.Date == now.Date.AddDays(-1)) period = CStrGeneric.Yesterday;
				else if (now - ev.Time < TimeSpan.FromDays(365)) period = CStrGeneric.LastYear;
				else period = CStrGeneric.LastYears;
				periods.AddElemUnder(period, elem);
			}
			if (periods.Count > 0) result.Add(CStrApi.Empty, periods);
			return result;
		}
	}

	/// <summary>
	/// Filters of element lists that are no CollectionOfElements (the last events of an equipment ...).
	/// </summary>
	public static class ElementListFilters
	{
		/// <summary>
		/// The elements of that group and subgroup, in their order; an empty (or null) group or subgroup picks
		/// them all (as CollectionOfElements.FilterBy).
		/// </summary>
		public static CollOfElementNameGroupSubGroup FilterBy(this IEnumerable<IElementNameGroupSubGroup> elements, string group, string subgroup)
		{
			var result = new CollOfElementNameGroupSubGroup();
			foreach (var elem in elements)
			{
				if (!string.IsNullOrEmpty(group) && elem.Group != group) continue;
				if (!string.IsNullOrEmpty(subgroup) && elem.Subgroup != subgroup) continue;
				result.Add(elem);
			}
			return result;
		}
	}

	/// <summary>
	/// The keys of the sorted collections: the texts of an element's group and subgroup, and its kind
	/// (InternalStr.Description, Alarm, Event, Data, Config, Control); kept in the order of their texts.
	/// </summary>
	internal static class SortedKeys
	{
		public static readonly IComparer<IStrPtr> ByText = Comparer<IStrPtr>.Create((a, b) => string.CompareOrdinal(a.Str, b.Str));

		public static IStrPtr GroupOf(IElementNameGroupSubGroup elem)
		{
			IStrPtr cache = null;
			return ElementStrPtr.Of(elem.Group, ref cache);
		}

		public static IStrPtr SubgroupOf(IElementNameGroupSubGroup elem)
		{
			IStrPtr cache = null;
			return ElementStrPtr.Of(elem.Subgroup, ref cache);
		}

		public static IStrPtr TypeOf(IElementNameGroupSubGroup elem)
		{
			return InternalStr.New(elem.ElementName);
		}
	}

	/// <summary>
	/// Elements by their kind (or, under a group, by subgroup).
	/// </summary>
	public class SortedK1CollOfElementNameGroupSubGroup : SortedList<IStrPtr, CollOfElementNameGroupSubGroup>
	{
		public SortedK1CollOfElementNameGroupSubGroup() : base(SortedKeys.ByText)
		{
		}

		/// <summary>
		/// How many elements the collection holds under all its keys.
		/// </summary>
		public int CountElem
		{
			get
			{
				int count = 0;
				foreach (var coll in Values) count += coll.Count;
				return count;
			}
		}

		/// <summary>
		/// Makes the (empty) entry of the element's kind, so that the kind shows even with no element picked.
		/// </summary>
		public void EnsureElemTypeEntriesExists(IElementNameGroupSubGroup elem)
		{
			IStrPtr type = SortedKeys.TypeOf(elem);
			if (!ContainsKey(type)) Add(type, new CollOfElementNameGroupSubGroup());
		}

		public void AddElem(IElementNameGroupSubGroup elem)
		{
			AddElemUnder(SortedKeys.TypeOf(elem), elem);
		}

		internal void AddElemUnder(IStrPtr key, IElementNameGroupSubGroup elem)
		{
			if (!ContainsKey(key)) Add(key, new CollOfElementNameGroupSubGroup());
			this[key].Add(elem);
		}
	}

	/// <summary>
	/// Elements by subgroup, then by kind.
	/// </summary>
	public class SortedK2CollOfElementNameGroupSubGroup : SortedList<IStrPtr, SortedK1CollOfElementNameGroupSubGroup>
	{
		public SortedK2CollOfElementNameGroupSubGroup() : base(SortedKeys.ByText)
		{
		}

		public int CountElem
		{
			get
			{
				int count = 0;
				foreach (var coll in Values) count += coll.CountElem;
				return count;
			}
		}
	}

	/// <summary>
	/// Elements by group, then by subgroup, then by kind.
	/// </summary>
	public class SortedK3CollOfElementNameGroupSubGroup : SortedList<IStrPtr, SortedK2CollOfElementNameGroupSubGroup>
	{
		public SortedK3CollOfElementNameGroupSubGroup() : base(SortedKeys.ByText)
		{
		}

		public int CountElem
		{
			get
			{
				int count = 0;
				foreach (var coll in Values) count += coll.CountElem;
				return count;
			}
		}

		/// <summary>
		/// Makes the (empty) entries of the element's group, subgroup and kind, so that they show even with no
		/// element picked.
		/// </summary>
		public void EnsureGroupSubgroupTypeEntriesExists(IElementNameGroupSubGroup elem)
		{
			IStrPtr group = SortedKeys.GroupOf(elem);
			IStrPtr subgroup = SortedKeys.SubgroupOf(elem);
			if (!ContainsKey(group)) Add(group, new SortedK2CollOfElementNameGroupSubGroup());
			if (!this[group].ContainsKey(subgroup)) this[group].Add(subgroup, new SortedK1CollOfElementNameGroupSubGroup());
			this[group][subgroup].EnsureElemTypeEntriesExists(elem);
		}

		public void AddElem(IElementNameGroupSubGroup elem)
		{
			EnsureGroupSubgroupTypeEntriesExists(elem);
			this[SortedKeys.GroupOf(elem)][SortedKeys.SubgroupOf(elem)].AddElem(elem);
		}
	}
}
