/*
 * Command naming one test execution by id and the reporting date to set on it.
 */
using System;
using System.Text.Json.Serialization;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class SetReportingDate : CommandBase
{
        public Guid TestExecutionId { get; set; }

        public DateTime ReportingDate { get; set; }
}
