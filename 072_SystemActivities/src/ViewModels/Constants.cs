/*
 * Shared string names; two are compile-time constants, and the adapter class name is a read-only
 * static field.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels
{
    [ExcludeFromCodeCoverage]
    public static class Constants
    {
        public const string ActivityWarning = "ActivityWarning";

        public const string SimplifiedCategory = "Simplified";

        public static readonly string PresentationAdapterClassName = "PresentationAdapter";
    }
}
