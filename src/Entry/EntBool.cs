/*
 * Holds one mutable bool as an entry with a separate state field; the string and object views read
 * the current value on each access.
 */
namespace ZalmeMex.Entry
{
	using System.Globalization;

	public class EntBool : IEntryBool, IEntry
	{
		private bool value;

		/// <summary>
		/// The constructor does not set this, so it starts at the enum's default.
		/// </summary>
		private EEntState entState;

		public bool Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		public EntBool(bool value)
		{
			this.Value = value;
		}

		public EEntState EntState
		{
			get
			{
				return this.entState;
			}
			set
			{
				this.entState = value;
			}
		}

		public string ValueString
		{
			get
			{
				// Gives "True" or "False".
				return this.Value.ToString(CultureInfo.InvariantCulture);
			}
		}

		public object Obj
		{
			get
			{
				// Boxes the bool on each read.
				return this.Value;
			}
		}

		public override string ToString()
		{
			return this.ValueString;
		}
	}
}
