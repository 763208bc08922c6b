using System.Collections.Generic;

namespace ZalmeMex.Features.CanOpen.OdEntries
{
    /// <summary>
    /// Class that represents an OdEntry with a value
    /// </summary>
    public class VodEntry
    {
        #region Delegates
        /// <summary>
        /// The delegate for ValueRead or NotificationReceived
        /// </summary>
        /// <param name="val">The val</param>
        public delegate void WriteValue(uint val);

        /// <summary>
        /// The delegate for GetReadValue
        /// </summary>
        /// <returns></returns>
        public delegate uint GetValue();
        #endregion
        /// <summary>
        /// The length of the value represented by the entry
        /// </summary>
        public byte Length;
        /// <summary>
        /// The index multiplied by 256 plus the subindex
        /// </summary>
        public int IndexSubIndex;

        /// <summary>
        /// The delegate to execute to get the value
        /// </summary>
        public GetValue MyGetValue;
        /// <summary>
        /// The delegate to execute to write the value
        /// </summary>
        public WriteValue MyWriteValue;

        /// <summary>
        /// Constructor to create a VodEntry
        /// </summary>
        /// <param name="list">The list so that the entry is added to it</param>
        /// <param name="anIndex">The index</param>
        /// <param name="aSubIndex">The subindex</param>
        /// <param name="alength">The length of the value represented by the entry</param>
        /// <param name="agetvalue">The delegate to execute to get the value</param>
        /// <param name="aWriteValue">The delegate to execute to write the value</param>
        public VodEntry(List<VodEntry> list, ushort anIndex, byte aSubIndex, byte alength, GetValue agetvalue, WriteValue aWriteValue)
        {
            Length = alength;
            // Index and subindex are packed into one key. For example, index 0x6040 and subindex 2
            // give 0x604002. The subindex always fits in the low byte.
            IndexSubIndex = anIndex * 256 + aSubIndex;
            MyGetValue = agetvalue;
            MyWriteValue = aWriteValue;
            // The constructor registers the entry, so creating a VodEntry has a side effect on the
            // list. Constructing the same index/subindex twice adds it twice.
            list.Add(this);
        }

    }
}
