/*
 * Delegate that takes a field name and its value by reference, so a handler can replace the value
 * before serialization, and returns a bool.
 */
namespace ZalmeMex.CustLibs.jsonCF
{
    public delegate bool PreFieldSerializingDelegate(string name, ref object value);
}
