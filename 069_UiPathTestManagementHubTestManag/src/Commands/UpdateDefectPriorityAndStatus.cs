/*
 * Command carrying a new priority and status for a defect, both as plain strings.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateDefectPriorityAndStatus : CommandBase
{
        public string Priority { get; set; }
        public string Status { get; set; }
}
