namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// Whether the toolbox shows a package's activities the modern way (its classic activities go to
/// the Classic section) or the classic way (its modern activities go to the Modern section).
/// </summary>
public class PackageModernInfo
{
    public string PackageName { get; set; }

    public bool PackageUsesModern { get; set; }
}
