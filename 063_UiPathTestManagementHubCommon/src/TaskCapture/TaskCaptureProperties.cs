/*
 * Key names and fixed values for exchanging data with Task Capture: mostly lower-case property
 * keys, plus mode values and a source name.
 */
namespace UiPath.TestManagementHub.Common.TaskCapture;

public static class TaskCaptureProperties
{
    public const string Source = "TaskCapture";
    public const string ObjectId = "objectid";
    public const string UserId = "userid";
    public const string ExtraInfo = "extrainfo";
    /// <summary>
    /// FileSize holds the HTTP Content-Length header name, not a lower-case key like its
    /// neighbours.
    /// </summary>
    public const string FileSize = "Content-Length";
    public const string CorrelationId = "correlationid";
    public const string ObjectType = "objecttype";
    public const string Author = "author";
    public const string Title = "title";
    public const string Description = "description";
    public const string Mode = "mode";
    public const string CreateMode = "create";
    public const string ModifyMode = "modify";
    public const string Location = "location";
    public const string Link = "link";
    /// <summary>
    /// AuthType is the Bearer scheme word used in Authorization headers.
    /// </summary>
    public const string AuthType = "Bearer";
}
