/*
 * Command that creates an LLM activity. ObjectId and ObjectType together name the item the
 * activity belongs to, and ActivityStatus is the status to store with it.
 */
using System;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Commands
{
    public class CreateLlmActivityCommand : CommandBase
    {
        public Guid ObjectId { get; set; }

        public ObjectType ObjectType { get; set; }

        public ActivityStatus ActivityStatus { get; set; }
    }
}
