/*
 * Validates JSON Patch requests against a requirement DTO. The constructor attaches a name rule
 * with a 255 limit and the shared description rule, and GetAllowedProperties yields Name and
 * Description as the properties handed to the base validator.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class PatchRequirementValidator : AbstractPatchValidator<RequirementDto>
    {
        public PatchRequirementValidator()
        {
            PatchRuleFor(requirement => requirement.Name, rule => CustomValidationRules.ValidateName(rule, 255));
            PatchRuleFor(requirement => requirement.Description, rule => CustomValidationRules.ValidateDescription(rule));
        }

        /// <summary>
        /// Each yielded lambda names one property. Only the two properties that carry rules in the
        /// constructor are listed.
        /// </summary>
        protected override IEnumerable<Expression<Func<RequirementDto, object>>> GetAllowedProperties()
        {
            yield return requirement => requirement.Name;
            yield return requirement => requirement.Description;
        }
    }
}
