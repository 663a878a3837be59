/*
 * Async validators: an untyped entry point taking object, and a contravariant typed overload
 * taking T.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace System.Activities.DesignViewModels;

public interface IAsyncValidator : IDebuggingInfo
{
    ValueTask<ValidationResult> ValidateAsync(object value);
}

public interface IAsyncValidator<in T> : IAsyncValidator
{
    ValueTask<ValidationResult> ValidateAsync(T value);
}
