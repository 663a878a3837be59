/*
 * Validates a JSON Patch document for a DTO. Each operation must target a path built from one of
 * the subclass's allowed property expressions, compared case-insensitively, and must be a replace.
 * Subclasses list those properties and attach value rules for each path through PatchRuleFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;
using System.Linq.Expressions;

namespace UiPath.TestManagementHub.Common.Validators;

public abstract class AbstractPatchValidator<TDto> : AbstractValidator<JsonPatchDocument<TDto>> where TDto : class
{
    /// <summary>
    /// Filled on first read through NormalizedPaths and reused for every later validation.
    /// </summary>
    private IList<string> _normalizedPaths;

    protected AbstractPatchValidator()
    {
        // With CascadeMode.Stop, an operation on a path that is not allowed reports only the path
        // error. The operation type is checked only once the path passes, so "remove" on an
        // allowed path fails just the second rule.
        RuleForEach(x => x.Operations).Cascade(CascadeMode.Stop)
            .Must(x => NormalizedPaths.Any(propertyName => PathEqual(x.path, propertyName)))
            .WithMessage(ErrorCodes.Validation_Patch_Path_Not_Allowed)
            .Must(x => x.OperationType == OperationType.Replace)
            .WithMessage(ErrorCodes.Validation_Patch_Operation_Not_Allowed);
    }

    protected abstract IEnumerable<Expression<Func<TDto, object>>> GetAllowedProperties();

    private IList<string> NormalizedPaths => _normalizedPaths ??= GetAllowedProperties().Select(JsonPatchDocumentPathGenerator.Generate).ToList();

    protected void PatchRuleFor<TProperty>(Expression<Func<TDto, TProperty>> propertyExpression, Action<IRuleBuilderInitial<JsonPatchDocument<TDto>, TProperty>> action)
    {
        var propertyName = JsonPatchDocumentPathGenerator.Generate(propertyExpression);

        // The rule runs only when some operation targets this property. Single throws if two
        // operations share the path, and the cast throws if the value is not a TProperty.
        When(c => c.Operations.Any(operation => PathEqual(operation.path, propertyName)), () =>
        {
            action.Invoke(RuleFor(c => (TProperty)c.Operations.Single(operation => PathEqual(operation.path, propertyName)).value));
        });
    }

    private static bool PathEqual(string path, string propertyName)
        => string.Equals(path, propertyName, StringComparison.OrdinalIgnoreCase);
}
