/*
 * Pairs a detection type with a name that falls back to the type's display name while unset or
 * null.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.Shared.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class DetectionTypeSettings
{
    private string _name;
    public string Name
    {
        get => _name ?? Type.GetDisplayName();
        set => _name = value;
    }
    public DetectionType Type { get; set; }
}
