/*
 * Carries the names of properties reported as changed, as a read-only list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels;

[ExcludeFromCodeCoverage]
public record AcceptChangesResult
{
    public IReadOnlyList<string> ChangedPropertyNames { get; init; }
}
