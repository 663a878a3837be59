/*
 * Marker attribute with no data; it can go on any target, once per target.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.All)]
    public class WebAppVisibleAttribute : Attribute
    {
    }
}
