/*
 * Treats two test case logs as equal when both their test case id and variation id match, ignoring
 * every other field.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

internal class TestCaseLogTestCaseIdVariationIdComboComparer : IEqualityComparer<TestCaseLogDto>
{
    /// <summary>
    /// Two null logs compare equal.
    /// </summary>
    public bool Equals(TestCaseLogDto x, TestCaseLogDto y)
        => x?.TestCaseId == y?.TestCaseId && x?.VariationId == y?.VariationId;
    /// <summary>
    /// Hashes the same two ids that Equals compares, so logs that are equal always get the same
    /// hash code.
    /// </summary>
    public int GetHashCode(TestCaseLogDto obj)
        => HashCode.Combine(obj.TestCaseId, obj.VariationId);
}
