/*
 * Carries a sequence of test case log ids, which stays null unless it is set.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

public class TestCaseLogDeleteBackgroundTaskArgs
{
    public IEnumerable<Guid> TestCaseLogIds { get; set; }
}
