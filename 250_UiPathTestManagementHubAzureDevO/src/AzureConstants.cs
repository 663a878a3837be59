/*
 * Shared string literals: the custom work item field keys under the uipath prefix, the patch
 * operation name and the attachment link type value.
 */
namespace UiPath.TestManagementHub.AzureDevOps.Api;

public static class AzureConstants
{
    public const string UiPathAutomationIdField = "uipath.automationid";
    public const string UiPathProjectNameField = "uipath.projectname";
    public const string UiPathAutomationTestNameField = "uipath.automationtestname";
    public const string UiPathPushToTestManagerId = "uipath.pushtotmid";
    public const string PatchAdd = "add";
    public const string AttachmentTypeFile = "AttachedFile";
}
