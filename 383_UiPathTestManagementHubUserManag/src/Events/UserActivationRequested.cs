/*
 * Event carrying the first and last name of a user who requests activation.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Events
{
    public class UserActivationRequested : EventBase
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
