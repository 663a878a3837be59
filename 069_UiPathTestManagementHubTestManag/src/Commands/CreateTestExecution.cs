using System;
using System.Collections.Generic;
using System.ComponentModel;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Command for creating a test execution
/// </summary>
public class CreateTestExecution : BaseEntityCommand, IProjectAware
{
    /// <summary>
    /// The execution runs the union of TestCaseIds and the test set's cases. With both empty, it
    /// holds no cases.
    /// </summary>
    public Guid ProjectId { get; set; }

    /// <summary>
    /// If specified, it will include the test cases of <see cref="TestSetId"/> too.
    /// If <see cref="TestSetId"/> is null or doesn't exist, it will only include TestCaseIds.
    /// </summary>
    public IEnumerable<Guid> TestCaseIds { get; set; }

    /// <summary>
    /// If specified, it will include the test cases of this <see cref="TestSetId"/>.
    /// </summary>
    public Guid? TestSetId { get; set; }

    public string SourceDetails { get; set; }

    /// <summary>
    /// ExecutionType defaults to Manual and Source to TestManager when the payload omits them.
    /// </summary>
    [DefaultValue(ExecutionType.Manual)]
    public ExecutionType ExecutionType { get; set; } = ExecutionType.Manual;

    [DefaultValue(Source.TestManager)]
    public Source Source { get; set; } = Source.TestManager;
}
