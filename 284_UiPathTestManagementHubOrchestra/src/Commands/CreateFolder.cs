/*
 * Command message carrying a folder's numeric id and its optional GUID key, built on CommandBase.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands
{
    public class CreateFolder : CommandBase
    {
        public long FolderId { get; set; }
        public Guid? FolderKey { get; set; }
    }
}
