/*
 * Pairs a workflow's overall descriptor execution result with per-test-case results keyed by test
 * case string.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Contracts.Testing.DescriptorCoverage;

namespace UiPath.Studio.Plugin.Workflow.Testing.DescriptorCoverage;

internal record DescriptorCoverageData(DescriptorExecutionResult WorkflowExecutionResult, Dictionary<string, DescriptorExecutionResult> ResultsByTestCase);
