/*
 * Options holding a read-only list of assembly substitutions, set only during initialization.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Entities;

[ExcludeFromCodeCoverage(Justification = "DTO")]
public sealed class RefreshCustomTypesOptions
{
    public IReadOnlyList<CustomTypeSubstitution> CustomTypeSubstitutions { get; init; }
}
