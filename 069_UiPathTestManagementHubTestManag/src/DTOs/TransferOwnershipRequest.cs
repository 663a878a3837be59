/*
 * Request naming the directory user to receive ownership and the project whose ownership moves.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class TransferOwnershipRequest
{
    [JsonProperty("user")]
    public DirectoryUserDto User { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }
}
