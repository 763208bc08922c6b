/*
 * A data-free marker for classes, not inherited by subclasses.
 */
using System;

namespace ZalmeMex.CustLibs.jsonCF
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SerializeIncludingBaseAttribute : Attribute
    {
    }
}
