/*
 * Read-only integer entry whose value is fetched from a delegate on every read. Unlike EntInt,
 * ValueString formats the number without checking EntState.
 */
using System;

namespace ZalmeMex.Entry
{
    public class EntIntDelegate : IEntryInt,
                                  IEntry
    {
        public delegate Int32 ReadIntDelegate();
        readonly ReadIntDelegate _getInt;

        public EntIntDelegate(ReadIntDelegate delInt)
        {
            _getInt = delInt;
        }

        /// <summary>
        /// Calls the delegate each time, so Obj and ValueString reflect its current result.
        /// </summary>
        public int Value => _getInt();

        public string ValueString => Value.ToString();

        public object Obj => Value;

        EEntState _recordValidity;
        public EEntState EntState
        {
            get => this._recordValidity;
            set => this._recordValidity = value;
        }
    }
}
