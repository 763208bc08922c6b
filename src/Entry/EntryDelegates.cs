/*
 * Entry state values and the delegate shapes that entries use to pre-check a new value, signal a
 * change, get a value as a string or object, and set a value from a string.
 */
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Entry
{
	public enum EEntState
	{
		Valid,
		Invalid,
		Unknown
	}
	public delegate SetValueCode DelPreCheck<T>(T newValue);
	public delegate void DelOnChange();
	public static class EntryDelegates
	{
		public delegate string MyGetDelegate();
		public delegate object MyGetObjectDelegate();
		public delegate bool ActivationRules();
		public delegate SetValueCode MySetDelegate(string astring);
	}
}
