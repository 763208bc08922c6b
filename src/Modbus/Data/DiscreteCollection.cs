using System.Collections.Generic;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.Data
{
	public partial class DiscreteCollection : Collection<bool>, IModbusMessageDataCollection
	{
		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="DiscreteCollection"/> class.
		/// </summary>
		public DiscreteCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="DiscreteCollection"/> class.
		/// </summary>
		/// <param name="bits">The bits.</param>
		public DiscreteCollection(params bool[] bits) : this((IList<bool>) bits)
		{
		}

		/// <summary>
		/// Gets the network bytes.
		/// </summary>
		/// <value>The network bytes.</value>
		public byte[] NetworkBytes
		{
			get
			{
				// Create a bool[] from this Collection<bool>
				var data = new bool[Count];
				// Count is read once here; adding or removing items while this runs can leave the
				// array and ByteCount out of step.
				CopyTo(data, 0);

				// create BitArray from this data
				var bits = new BitArray(data);

				// store all the bytes of the BitArray
				byte[] bytes = new byte[ByteCount];
				// BitArray packs item 0 into the least significant bit of byte 0, so ten items
				// give two bytes and the last six bits stay zero.
				bits.CopyTo(bytes, 0);

				return bytes;
			}
		}

		/// <summary>
		/// Gets the byte count.
		/// </summary>
		/// <value>The byte count.</value>
		public byte ByteCount
		{
			// Rounds up to whole bytes, e.g. 9 items give (9+7)/8 = 2. The cast to byte wraps
			// above 2040 items.
			get { return (byte) ((Count + 7)/8); }
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			// Prints each item as 1 or 0 in collection order, e.g. {1, 0, 1}.
			return "{" + string.Join(", ", CollectionUtility.ToArray(SequenceUtility.ToList(this, discrete => discrete ? "1" : "0"))) + "}";
		}
	}
}
