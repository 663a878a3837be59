/*
 * Holds string constants for Redmine REST path segments, the response format and query field
 * names, so request URLs and filters share one spelling.
 */
namespace UiPath.TestManagementHub.RedmineApi;

public abstract class Endpoints
{
    public const string Format = "json";

    /// <summary>
    /// Z is copied as a literal, so values must already be UTC.
    /// </summary>
    public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";

    public const string Tracker = "trackers";

    public const string Project = "projects";

    public const string Issue = "issues";

    public const string Uploads = "uploads";

    public const string Relations = "relations";

    public const string ProjectId = "project_id";

    public const string TrackerId = "tracker_id";

    public const string CreatedOn = "created_on";

    public const string UpdatedOn = "updated_on";
}
