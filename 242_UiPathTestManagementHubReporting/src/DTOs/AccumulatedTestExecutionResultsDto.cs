/*
 * Tracks which test executions were seen under each test set and which of them failed. Both
 * collections are created in the constructor and have private setters, so they are never null
 * outside this class, and their HashSets drop duplicate ids.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class AccumulatedTestExecutionResultsDto
{
    public AccumulatedTestExecutionResultsDto()
    {
        FailedTestExecutionIds = new HashSet<Guid>();
        TestExecutionsByTestSetId = new Dictionary<Guid, HashSet<Guid>>();
    }

    public HashSet<Guid> FailedTestExecutionIds { get; private set; }

    public Dictionary<Guid, HashSet<Guid>> TestExecutionsByTestSetId { get; private set; }
}
