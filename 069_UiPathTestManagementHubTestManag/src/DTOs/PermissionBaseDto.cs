/*
 * Abstract base for permission entries: an id, the directory user, role names, and when and by
 * whom the entry last changed.
 */
using System;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public abstract class PermissionBaseDto
{
    public Guid Id { get; set; }

    public DirectoryUserDto User { get; set; }
    public DateTime LastUpdated { get; set; }
    public Guid? LastUpdatedBy { get; set; }
    public string[] Roles { get; set; }
}
