/*
 * Holds one skip or take limit as text and checks that it is a non-negative whole number. A
 * validation rule bound to Value runs the check. Any change in the errors is re-raised as an
 * IsValid change, so owners listening for IsValid can refresh their commands.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UiPath.Shared;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

internal class LimitFilterViewModel : NotifyDataErrorInfoImpl, ILimitFilterViewModel
{
    private readonly Regex _numberValidator;
    private readonly bool _raiseErrorIfEmpty;
    private string _value;

    public LimitFilterViewModel(LimitFilterOperator limitFilterOperator, string value = null, bool raiseErrorIfEmpty = false)
    {
        // Accepts digits only: "10" passes, while "-1", "1.5" and " 3" fail.
        _numberValidator = new Regex(@"^\d+$");
        LimitOperator = limitFilterOperator;
        Value = value;
        _raiseErrorIfEmpty = raiseErrorIfEmpty;
        AddRule(new ValidationRule(IsLimitFilterValid), new List<string> { nameof(Value) }, raiseCommandsCanExecuteChanged: true);
        ErrorsChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
    }

    protected override IValidationResult DefaultResult => ValidationResult.EmptyResult;

    public LimitFilterOperator LimitOperator { get; set; }

    public string Value
    {
        get => _value;
        set => SetIfChanged(value, ref _value);
    }

    protected override Dictionary<string, object> GetPropertiesValues()
        => new()
        {
            { nameof(Value), Value }
        };

    private IValidationResult IsLimitFilterValid(Dictionary<string, object> prop)
    {
        // Empty text passes unless raiseErrorIfEmpty is set. For example, an empty take passes and
        // an empty skip fails. A failure is reported as a warning with a localized message.
        if ((Value.IsNullOrEmpty() && !_raiseErrorIfEmpty) || _numberValidator.IsMatch(Value))
        {
            return new ValidationResult(ValidationStatus.Valid);
        }

        return new ValidationResult(ValidationStatus.Warning, LocalizationResources.strings.LimitFilter_ErrorMessage);
    }
}
