/*
 * Event naming the Guid and email of a user who has been activated.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Events
{
    public class UserActivated : EventBase
    {
        public string Email { get; set; }

        public Guid Id { get; set; }
    }
}
