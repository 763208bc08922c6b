using ZalmeMex.Elements;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Text setting that calls OnChange when a write changes its value.
	/// </summary>
	public class EntStringCfWithTrigger : EntStringCf, IOnChange
	{
		public DelOnChange OnChange { get; set; }

		public EntStringCfWithTrigger (string value, DelOnChange onChange)
			: base(value)
		{
			OnChange = onChange;
		}

		public override SomeEnum.SetValueCode SetFromString (string value)
		{
			if (Value != value) {
				Value = value;
				if (OnChange != null)
					OnChange ();
			}
			return SomeEnum.SetValueCode.Ok;
		}
	}
}
