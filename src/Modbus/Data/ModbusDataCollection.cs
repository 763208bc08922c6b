/*
 * Keeps a placeholder at index 0 through every change: the constructors and ClearItems insert it,
 * and the overrides refuse any insert, set or remove at index 0 once it is in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalmeMex.Modbus.Data
{
    /// <summary>
    /// One table of a data store. Index 0 holds a placeholder that is never read or written: the
    /// Modbus address N stands at index N + 1, so a table can be indexed by 1-based ids.
    /// </summary>
    public class ModbusDataCollection<TData> : Collection<TData>
    {
        /// <summary>
        /// True only while the placeholder itself is being inserted; InsertItem rejects index 0
        /// whenever it is false.
        /// </summary>
        private bool _allowZeroElement = true;

        public ModbusDataCollection()
        {
            AddDefault(this);
            _allowZeroElement = false;
        }

        /// <summary>
        /// The cast picks the IList constructor instead of calling this one again.
        /// </summary>
        public ModbusDataCollection(params TData[] data) : this((IList<TData>)data)
        {
        }

        /// <summary>
        /// The list is copied before the placeholder goes in, so the caller's list is left
        /// unchanged; {10, 20} becomes {default, 10, 20} with Count 3.
        /// </summary>
        public ModbusDataCollection(IList<TData> data) : base(AddDefault(new List<TData>(data)))
        {
            _allowZeroElement = false;
        }

        internal ModbusDataType ModbusDataType { get; set; }

        internal DataStore DataStore { get; set; }

        private static IList<TData> AddDefault(IList<TData> data)
        {
            data.Insert(0, default(TData));
            return data;
        }

        protected override void InsertItem(int index, TData item)
        {
            if (!_allowZeroElement && index == 0)
            {
                throw new ArgumentOutOfRangeException("index", "0 is not a valid address for a Modbus data collection.");
            }
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, TData item)
        {
            if (index == 0)
            {
                throw new ArgumentOutOfRangeException("index", "0 is not a valid address for a Modbus data collection.");
            }
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (index == 0)
            {
                throw new ArgumentOutOfRangeException("index", "0 is not a valid address for a Modbus data collection.");
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Clear leaves Count at 1: the flag is raised so that AddDefault's insert at 0 passes
            // InsertItem, then lowered again.
            _allowZeroElement = true;
            base.ClearItems();
            AddDefault(this);
            _allowZeroElement = false;
        }
    }
}
