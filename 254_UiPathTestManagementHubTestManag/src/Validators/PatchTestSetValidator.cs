/*
 * Validates JSON Patch requests against a test set DTO. It attaches a name rule with a 255 limit
 * and the shared description rule, and lists Name, Description and EnableCoverage as allowed
 * properties.
 */
using System;
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using System.Collections.Generic;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class PatchTestSetValidator : AbstractPatchValidator<TestSetDto>
{
    public PatchTestSetValidator()
    {
        PatchRuleFor(testSet => testSet.Name, rule => CustomValidationRules.ValidateName(rule, 255));
        PatchRuleFor(testSet => testSet.Description, rule => CustomValidationRules.ValidateDescription(rule));
    }

    /// <summary>
    /// EnableCoverage is listed here but has no rule of its own in the constructor.
    /// </summary>
    protected override IEnumerable<Expression<Func<TestSetDto, object>>> GetAllowedProperties()
    {
        yield return testSet => testSet.Name;
        yield return testSet => testSet.Description;
        yield return testSet => testSet.EnableCoverage;
    }
}
