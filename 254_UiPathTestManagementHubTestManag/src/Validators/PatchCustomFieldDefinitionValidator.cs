/*
 * Validates a JSON Patch against a custom field definition: the constructor registers value rules
 * for three properties through PatchRuleFor, and GetAllowedProperties lists the properties the
 * patch base class is given as allowed.
 */
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class PatchCustomFieldDefinitionValidator : AbstractPatchValidator<CustomFieldDefinitionDto>
{
    public PatchCustomFieldDefinitionValidator()
    {
        PatchRuleFor(c => c.Name, rule => CustomValidationRules.ValidateName(rule, 20));

        PatchRuleFor(c => c.Description, rule => CustomValidationRules.ValidateDescription(rule));
        
        // DefaultValue allows at most 255 characters, while Name passes 20 as the limit to the
        // shared name rule.
        PatchRuleFor(c => c.DefaultValue, rule => rule.MaximumLength(255).WithMessage(ErrorCodes.Validation_TestManagement_Value_Too_Long));
    }

    /// <summary>
    /// ValueHints is listed here but has no PatchRuleFor, so no value rule from this class applies
    /// to it.
    /// </summary>
    protected override IEnumerable<Expression<Func<CustomFieldDefinitionDto, object>>> GetAllowedProperties()
    {
        yield return customFieldDefinition => customFieldDefinition.Name;
        yield return customFieldDefinition => customFieldDefinition.Description;
        yield return customFieldDefinition => customFieldDefinition.DefaultValue;
        yield return customFieldDefinition => customFieldDefinition.ValueHints;
    }
}
