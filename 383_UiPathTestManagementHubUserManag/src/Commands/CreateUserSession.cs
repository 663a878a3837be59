/*
 * Command that ties a user's Guid to an ID token and a session identifier.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands;

public class CreateUserSession : CommandBase
{
    public Guid UserId { get; set; }
    
    public string IdToken { get; set; }

    public string SessionId { get; set; }
}
