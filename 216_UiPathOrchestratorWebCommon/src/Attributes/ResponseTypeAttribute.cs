/*
 * Lets a method carry one or more response types, given to the constructor.
 */
using System;

namespace UiPath.Orchestrator.Web.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ResponseTypeAttribute : Attribute
    {
        public ResponseTypeAttribute(Type type)
        {
        }
    }
}
