/*
 * Record struct pairing an old assembly with a new assembly, compared by value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace System.Activities.ViewModels.Entities
{
    [ExcludeFromCodeCoverage(Justification = "DTO")]
    public record struct CustomTypeSubstitution
    {
        public Assembly OldAssembly { get; init; }

        public Assembly NewAssembly { get; init; }
    }
}
