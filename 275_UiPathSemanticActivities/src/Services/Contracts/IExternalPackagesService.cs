namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Tells which office activity packages the host has installed; the office integrations work only
/// with theirs.
/// </summary>
internal interface IExternalPackagesService
{
    bool IsExcelAvailable { get; }

    bool IsWordAvailable { get; }

    bool IsPowerPointAvailable { get; }
}
