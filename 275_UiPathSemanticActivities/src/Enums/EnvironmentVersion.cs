using System.Diagnostics.CodeAnalysis;

namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// Values are implicit, so reordering changes the stored numbers.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
internal enum EnvironmentVersion
{
    Alpha,
    Staging,
    Production,
    Local
}
