/*
 * Validates view-model properties and the model, keeping two error sets keyed by member name:
 * internal results rebuilt by each ValidateAsync call and external results supplied from outside.
 * ValidateAsync filters the visible, validatable properties. Null values get only required checks,
 * and literal values get their data-annotation attributes and then the property's async
 * validators. Optional sync and async model validations are appended. The new internal set
 * replaces the old one atomically, and queries read both sets together.
 */
using Utils = System.Activities.ViewModels.Utils;
using System.Activities.ViewModels.Utils;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace System.Activities.DesignViewModels;

/// <summary>
/// This class provides the basic implementation for a ViewModel validation object.
/// </summary>
internal class ViewModelValidatorImpl : IViewModelValidator
{
    private readonly Type _modelType;

    /// <summary>
    /// Internal results come first, then external ones.
    /// </summary>
    public IEnumerable<ValidationResult> ValidationResults => _internalErrors.Values().Concat(_externalErrors.Values());

    /// <summary>
    /// Replaced as a whole by ValidateAsync; never edited in place.
    /// </summary>
    private MultiDictionary<string, ValidationResult> _internalErrors = new MultiDictionary<string, ValidationResult>();
    private MultiDictionary<string, ValidationResult> _externalErrors = new MultiDictionary<string, ValidationResult>();

    /// <summary>
    /// Member name used for the single error recorded when a model validation callback throws.
    /// </summary>
    internal const string ModelValidationName = "Model validation";

    public ViewModelValidatorImpl(Type modelType)
    {
        _modelType = modelType;
    }

    private IEnumerable<(string? Name, ValidationResult Result)> ValidateDataAnnotations(ReadOnlyDesignProperty prop, object? value)
    {
        return ValidateDataAnnotations(prop, value, prop.Property.ValidationAttributes);
    }

    private IEnumerable<(string? Name, ValidationResult Result)> ValidateDataAnnotations(ReadOnlyDesignProperty prop, object? value, IEnumerable<ValidationAttribute> attributes)
    {
        // The display name falls back to the property name when it is null or empty.
        var context = new ValidationContext(this)
        {
            DisplayName = string.IsNullOrEmpty(prop.DisplayName) ? prop.Name : prop.DisplayName,
            MemberName = prop.Name,
        };

        var rv = new List<ValidationResult>();
        // The boolean result is ignored; failures are read from rv instead.
        _ = Validator.TryValidateValue(value!, context, rv, attributes);

        if (rv.Count > 0)
        {
            // Runs lazily, so the logging happens only while a caller enumerates the results; only
            // entries that report errors are yielded.
            foreach (ValidationResult item in rv.Where(item => item.HasErrors()))
            {
                ViewModelLogger.Error?.WriteLine("  Property " + prop.Name + " validation FAILED: " + item.ErrorMessage);
                yield return (prop.Name ?? string.Empty, item);
            }
        }
        else
        {
            ViewModelLogger.Info?.WriteLine("  Property " + prop.Name + " validation OK");
        }
    }

    private static IEnumerable<(ReadOnlyDesignProperty Prop, object? Value, bool ShouldCreateImplicitRequiredValidator)> FilterPropertiesForValidation(IEnumerable<ReadOnlyDesignProperty> properties)
    {
        foreach (ReadOnlyDesignProperty prop in properties)
        {
            // Hidden properties and ones marked as not validatable produce no results at all.
            if (!prop.IsVisible || !prop.Property.CanBeValidated)
            {
                continue;
            }

            // A null value gets only required checks, and only when the property or one of its
            // attributes marks it required; otherwise it is skipped.
            if (prop.Value == null)
            {
                // required validation should only be performed on null values
                if (prop.Property.IsRequired || prop.Property.ValidationAttributes.OfType<RequiredAttribute>().Any())
                {
                    yield return (prop, null, true);
                }

                continue;
            }

            // Non-null values are validated only when a literal value can be read; others, e.g.
            // expressions, are skipped.
            if (prop.TryGetLiteralValue(out var objects))
            {
                yield return (prop, objects, false);
            }
        }
    }

    /// <summary>
    /// Results go into a fresh dictionary, and the finally block swaps it in even when a step
    /// throws, so results gathered before the failure still replace the old set.
    /// </summary>
    public virtual async ValueTask ValidateAsync(
        IReadOnlyList<ReadOnlyDesignProperty> properties,
        Func<IEnumerable<ValidationResult>>? modelValidation = null,
        Func<ValueTask<ICollection<ValidationResult>>>? modelValidationAsync = null)
    {
        using var _ = Utils.Profiler.Instance?.Operation(_modelType, nameof(ValidateAsync));
        MultiDictionary<string, ValidationResult> errors = new();
        try
        {
            foreach ((ReadOnlyDesignProperty? prop, object? propValue, bool shouldCreateImplicitRequiredValidator) in FilterPropertiesForValidation(properties))
            {
                if (shouldCreateImplicitRequiredValidator)
                {
                    var attributes = prop.Property.ValidationAttributes.OfType<RequiredAttribute>().ToList();
                    // A RequiredAttribute is added only when none is declared and no required
                    // argument or the activity itself handles the requirement; otherwise the list
                    // can stay empty, and an empty list yields no errors.
                    if (!attributes.Any() && prop.IsRequired && !prop.HasRequiredArgument && !prop.IsRequiredHandledByActivity)
                    {
                        attributes = new() { new RequiredAttribute() };
                    }

                    var validationErrors = this.ValidateDataAnnotations(prop, propValue, attributes);

                    foreach ((string? Name, ValidationResult Result) in validationErrors)
                    {
                        errors.Add(Name, Result);
                    }
                }
                else
                {
                    var rules = ValidateDataAnnotations(prop, propValue);
                    foreach ((string? Name, ValidationResult Result) kv in rules)
                    {
                        errors.Add(kv.Name, kv.Result);
                    }

                    // Async validators run only for non-null literal values, after the attribute
                    // checks.
                    ValidationResult result = await ValidatePropertyAsync(prop.Property);
                    if (result.HasErrors())
                        errors.Add(prop.Name ?? string.Empty, result);
                }
            }

            foreach (ValidationResult modelResult in ExecuteModelValidation(modelValidation))
            {
                // Model results are keyed by their first member name, or by the empty string when
                // they name none.
                errors.Add(modelResult.MemberNames.FirstOrDefault() ?? string.Empty, modelResult);
            }

            foreach (ValidationResult modelResult in await ExecuteModelValidationAsync(modelValidationAsync))
            {
                errors.Add(modelResult.MemberNames.FirstOrDefault() ?? string.Empty, modelResult);
            }
        }
        finally
        {
            Interlocked.Exchange(ref _internalErrors, errors);
        }
    }

    private IEnumerable<ValidationResult> ExecuteModelValidation(Func<IEnumerable<ValidationResult>>? modelValidation)
    {
        if (modelValidation == null)
        {
            return Enumerable.Empty<ValidationResult>();
        }

        var rv = new List<ValidationResult>();
        try
        {
            using var _1 = Utils.Profiler.Instance?.Operation(_modelType, "ValidateModel");
            // Every item the callback returns is kept, passing or not; only failing ones are
            // logged as errors.
            foreach (ValidationResult item in modelValidation())
            {
                if (item.HasErrors())
                {
                    ViewModelLogger.Error?.WriteLine("  FAILED, " + item.ErrorMessage);
                }

                rv.Add(item);
            }

            // no failures at all - the code was executed but all good!
            if (rv.Count == 0)
            {
                ViewModelLogger.Info?.WriteLine("  OK");
            }
        }
        catch (Exception e)
        {
            // A throwing callback discards any partial results and leaves one error under the
            // "Model validation" member name.
            rv.Clear();
            rv.Add(new ValidationResult(e.Message, new[] { ModelValidationName }));
        }

        return rv;
    }

    private async ValueTask<ICollection<ValidationResult>> ExecuteModelValidationAsync(Func<ValueTask<ICollection<ValidationResult>>>? modelValidationAsync)
    {
        if (modelValidationAsync == null)
        {
            return new List<ValidationResult>();
        }

        var rv = new List<ValidationResult>();
        try
        {
            using var _1 = Utils.Profiler.Instance?.Operation(_modelType, "ValidateModelAsync");

            // Same handling as ExecuteModelValidation, but awaits the callback's collection.
            foreach (ValidationResult item in await modelValidationAsync())
            {
                if (item.HasErrors())
                {
                    ViewModelLogger.Error?.WriteLine("  FAILED, " + item.ErrorMessage);
                }

                rv.Add(item);
            }

            // no failures at all - the code was executed but all good!
            if (rv.Count == 0)
            {
                ViewModelLogger.Info?.WriteLine("  OK");
            }
        }
        catch (Exception e)
        {
            rv.Clear();
            rv.Add(new ValidationResult(e.Message, new[] { ModelValidationName }));
        }

        return rv;
    }

    public void AddExternalValidations(IEnumerable<ValidationResult> externalValidations)
    {
        var fresh = new MultiDictionary<string, ValidationResult>();

        // A null argument clears the external set; otherwise the new set fully replaces the
        // previous one.
        foreach (ValidationResult item in externalValidations ?? Enumerable.Empty<ValidationResult>())
        {
            string name = item.MemberNames.FirstOrDefault() ?? string.Empty;
            fresh.Add(name, item);
        }

        _ = Interlocked.Exchange(ref _externalErrors, fresh);
    }

    private async ValueTask<ValidationResult> ValidatePropertyAsync(DesignProperty prop)
    {
        ValidationResult propValidationResult = ValidationResult.Success!;

        // Let the registered validator implementations validate the new value
        var validators = prop.Validators;
        var ok = true;
        // Validators run in order and stop at the first failure, whose message is stored on
        // prop.Error and whose result is returned.
        foreach (IAsyncValidator treatment in validators)
        {
            using var _1 = Utils.Profiler.Instance?.Operation(_modelType, "Validator", treatment.GetDebuggingDetails());
            var result = await this.RunValidatorAsync(treatment, prop.Value);
            if (result.HasErrors())
            {
                prop.Error = result?.ErrorMessage;
                ViewModelLogger.Error?.WriteLine("  FAILED, " + prop.Error);
                ok = false;
                propValidationResult = result!;
                break;
            }

            ViewModelLogger.Info?.WriteLine("  OK");
        }

        // clear the error state if no errors validation found.
        if (ok)
        {
            // When every validator passes, the stale error is cleared and
            // ValidationResult.Success, which is null, is returned.
            prop.Error = null;
        }

        return propValidationResult;
    }

    public IEnumerable<ValidationResult> GetValidationResults(string propName)
    {
        // Looks up both sets by the exact member name used when the results were stored.
        return _internalErrors.GetValues(propName).Concat(_externalErrors.GetValues(propName));
    }

    protected virtual async ValueTask<ValidationResult?> RunValidatorAsync(IAsyncValidator validator, object? value)
    {
        return await validator.ValidateAsync(value);
    }
}
