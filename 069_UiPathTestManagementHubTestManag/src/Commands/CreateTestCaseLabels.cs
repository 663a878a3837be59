using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Adds labels to a test case within one project. An empty Labels sequence adds nothing.
/// </summary>
public class CreateTestCaseLabels : CommandBase
{
    /// <summary>
    /// The test case id
    /// </summary>
    public Guid TestCaseId { get; set; }

    /// <summary>
    /// The id of the project that has the test case
    /// </summary>
    public Guid ProjectId { get; set; }

    /// <summary>
    /// The label list
    /// </summary>
    public IEnumerable<string> Labels { get; set; }

    /// <summary>
    /// Determines if the <see cref="Labels" /> should be marked as system type, if they don't alerady exist.
    /// </summary>
    public bool SystemLabel { get; set; }
}
