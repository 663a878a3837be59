/*
 * Event names used for telemetry on web project actions: opening on the web, saving and uploading
 * to the cloud, saving a copy and getting the latest version. Each value is a dot-separated name
 * that starts with "Project.". Full and partial uploads have separate names, and a partial upload
 * also has a name for its failure.
 */
namespace UiPath.Studio.Shell.WebProjects.Analytics;

public static class TelemetryFriendlyNames
{
    public const string OpenProjectInStudioWeb = "Project.OpenInStudioWeb";
    public const string SaveProjectInCloud = "Project.SaveInCloud";
    public const string MainSaveProjectInCloud = "Project.MainSaveInCloud";
    public const string UploadProjectInCloud = "Project.UploadInCloud";
    public const string SaveWebProjectCopy = "Project.SaveWebCopy";
    public const string GetLatestWebProject = "Project.GetLatestFromWeb";
    public const string StudioWebProjectUrlMismatch = "Project.ProjectUrlMismatch";
    public const string SaveInCloudFullProject = "Project.UploadFullProject";
    public const string SaveInCloudPartialProject = "Project.UploadPartialProject";
    public const string SaveInCloudPartialProjectFailed = "Project.UploadPartialProjectFailed";
}
