/*
 * Validates JSON Patch requests against a test case DTO. Name gets a 255 limit, Description gets
 * the shared description rule and Version gets two rules. GetAllowedProperties lists those same
 * three properties.
 */
using System;
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using System.Collections.Generic;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class PatchTestCaseValidator : AbstractPatchValidator<TestCaseDto>
{
    public PatchTestCaseValidator()
    {
        PatchRuleFor(x => x.Name, rule => CustomValidationRules.ValidateName(rule, 255));
        PatchRuleFor(c => c.Description, rule => CustomValidationRules.ValidateDescription(rule));
        // Version is registered twice. A blank value fails here with the test case version error
        // code, and the value is also passed to the shared version rule below.
        PatchRuleFor(x => x.Version, rule => rule
                                                .NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_TestCase_Version_Cannot_Be_Blank));

        PatchRuleFor(x => x.Version, rule => CustomValidationRules.ValidateVersion(rule));
    }

    protected override IEnumerable<Expression<Func<TestCaseDto, object>>> GetAllowedProperties()
    {
        yield return testCase => testCase.Name;
        yield return testCase => testCase.Description;
        yield return testCase => testCase.Version;
    }
}
