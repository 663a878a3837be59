/*
 * Turns a setup failure into one validation error on a design properties view model. The error
 * joins the caller's message with the most specific exception message, found by unwrapping
 * reflection and aggregate wrappers.
 */
using System;
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace UiPath.StudioWeb.Blazor.ViewModels;

public sealed class InitializationFailedViewModel : DesignPropertiesViewModel
{
    private readonly ValidationResult[] _validationErrors;

    public InitializationFailedViewModel(IDesignServices services, string userFriendlyMessage, Exception exception) : base(services)
    {
        var message = userFriendlyMessage ?? throw new ArgumentNullException(nameof(userFriendlyMessage));
        var ex = exception ?? throw new ArgumentNullException(nameof(exception));
        _validationErrors = new[]
        {
            new ValidationResult(message + ": " + FindUsefulMessage(ex), new[] { string.Empty })
        };
    }

    public override IEnumerable<ValidationResult> ValidationErrors => _validationErrors;
    
    private static string FindUsefulMessage(Exception ex)
    {
        // A TargetInvocationException with no inner exception falls through to its own message. An
        // aggregate is flattened first so nested aggregates collapse. Only its first inner
        // exception is followed, and an empty aggregate yields its own message.
        switch (ex)
        {
            case TargetInvocationException { InnerException: not null } tie:
                return FindUsefulMessage(tie.InnerException);
            case AggregateException ae:
            {
                var flat = ae.Flatten();
                return flat.InnerExceptions.Count > 0
                    ? FindUsefulMessage(flat.InnerExceptions[0])
                    : ex.Message;
            }
            default:
                return ex.Message;
        }
    }
}
