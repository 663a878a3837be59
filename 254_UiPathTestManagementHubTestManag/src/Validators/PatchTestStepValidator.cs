/*
 * Validates JSON Patch requests against a test step DTO. OrderNo must be at least zero,
 * Description uses the shared rule and ClipboardData is capped at 255 characters.
 * GetAllowedProperties lists those three properties plus ExpectedResult, which has no rule.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class PatchTestStepValidator : AbstractPatchValidator<TestStepDto>
    {
        /// <summary>
        /// Public length limit of 255. In this class it is applied to ClipboardData, so a
        /// 256-character value fails with the clipboard-too-long error code.
        /// </summary>
        public const int MAX_EXPECTED_RESULT_LENGTH = 255;

        public PatchTestStepValidator()
        {
            // A position of 0 passes, and -1 fails with the target-position error code.
            PatchRuleFor(testStep => testStep.OrderNo, rule => rule.GreaterThanOrEqualTo(0).WithMessage(ErrorCodes.Validation_TestManagement_Target_Position_GTE_0));
            PatchRuleFor(testStep => testStep.Description, rule => CustomValidationRules.ValidateDescription(rule));
            PatchRuleFor(testStep => testStep.ClipboardData, rule => rule.MaximumLength(MAX_EXPECTED_RESULT_LENGTH).WithMessage(ErrorCodes.Validation_TestManagement_TestStep_ClipboardData_Too_Long));
        }

        protected override IEnumerable<Expression<Func<TestStepDto, object>>> GetAllowedProperties()
        {
            yield return testStep => testStep.OrderNo;
            yield return testStep => testStep.Description;
            yield return testStep => testStep.ExpectedResult;
            yield return testStep => testStep.ClipboardData;
        }
    }
}
