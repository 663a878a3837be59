/*
 * Command that changes the LLM activity chosen by Id, setting its status and the response text.
 */
using System;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Commands
{
    public class UpdateLlmActivityCommand : CommandBase
    {
        public Guid Id { get; set; }

        public ActivityStatus ActivityStatus { get; set; }

        public string Response { get; set; }
    }
}
