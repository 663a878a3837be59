/*
 * Command that deletes the LLM activity whose identifier is Id.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Commands
{
    public class DeleteLlmActivityCommand : CommandBase
    {
        public Guid Id { get; set; }
    }
}
