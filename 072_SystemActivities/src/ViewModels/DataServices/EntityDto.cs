/*
 * Pairs an entity with a flag for whether its type was generated, plus validation diagnostics.
 * Assigning null to Diagnostics stores an empty array instead.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using UiPath.DataService.Core.Models;

namespace System.Activities.ViewModels.DataServices;

public record EntityDto
{
    private IReadOnlyList<ValidationResult> _diagnostics = Array.Empty<ValidationResult>();

    public Entity Entity { get; set; }

    public bool IsTypeGenerated { get; set; }

    public IReadOnlyList<ValidationResult> Diagnostics
    {
        get => _diagnostics;
        set => _diagnostics = value ?? Array.Empty<ValidationResult>();
    }
}
