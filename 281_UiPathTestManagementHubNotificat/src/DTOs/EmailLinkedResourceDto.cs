/*
 * Pairs a content identifier with a file path for one email resource.
 */
namespace UiPath.TestManagementHub.Notification.Abstractions.DTOs;

public class EmailLinkedResourceDto
{
    public string ContentId { get; set; }

    public string FilePath { get; set; }
}
