/*
 * Marks a class with an empty attribute that applies only to classes and is not inherited by
 * subclasses.
 */
using System;

namespace ZalmeMex.WebSrv.Content.json
{
    [AttributeUsage(AttributeTargets.Class,Inherited=false)]
    public class SerializeIncludingBaseAttribute : Attribute
    {

    }
}
