/*
 * Holds one directory group from a membership lookup: its id, its name and its object type string.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity
{
    using System;
    public class IdentityDirectoryGroupDto
    {
        public Guid Identifier { get; set; }

        public string Name { get; set; }

        public string ObjectType { get; set; }
    }
}
