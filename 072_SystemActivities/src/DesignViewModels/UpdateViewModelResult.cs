/*
 * An init-only record that carries the design properties changed by a view-model update.
 */
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace System.Activities.DesignViewModels;

[ExcludeFromCodeCoverage]
public record UpdateViewModelResult
{
    public IEnumerable<ReadOnlyDesignProperty> Changes { get; init; }
}
