/*
 * Pairs a choice set with its validation diagnostics. Diagnostics is never null: it starts empty,
 * and assigning null stores an empty array.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using UiPath.DataService.Core.Models;

namespace System.Activities.ViewModels.DataServices;

[ExcludeFromCodeCoverage]
public record ChoiceSetDto
{
    private IReadOnlyList<ValidationResult> _diagnostics = Array.Empty<ValidationResult>();

    public ChoiceSet ChoiceSet { get; set; }

    public IReadOnlyList<ValidationResult> Diagnostics
    {
        get => _diagnostics;
        set => _diagnostics = value ?? Array.Empty<ValidationResult>();
    }
}
