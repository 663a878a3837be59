/*
 * Validates JSON Patch requests against a tenant move step DTO. It attaches a name rule with a 255
 * limit and lists Name, Arguments and State as allowed properties for the base validator.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class PatchTenantMoveStepValidator : AbstractPatchValidator<TenantMoveStepDto>
{
    public PatchTenantMoveStepValidator()
    {
        PatchRuleFor(c => c.Name, rule => CustomValidationRules.ValidateName(rule, 255));
    }

    /// <summary>
    /// Arguments and State are listed here but get no PatchRuleFor rule in the constructor.
    /// </summary>
    protected override IEnumerable<Expression<Func<TenantMoveStepDto, object>>> GetAllowedProperties()
    {
        yield return step => step.Name;
        yield return step => step.Arguments;
        yield return step => step.State;
    }
}
