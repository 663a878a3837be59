/*
 * Wraps a synchronous or asynchronous validation delegate behind one asynchronous interface.
 * Synchronous delegates become already-completed ValueTasks. The untyped overload casts its
 * argument to T and then uses the typed path.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace System.Activities.DesignViewModels;

public class AsyncValidator<T> : IAsyncValidator<T>, IDebuggingInfo
{
    private readonly string _debuggingDetails;
    private readonly Func<T, ValueTask<ValidationResult>> _asyncAction;

    private Func<T, ValueTask<ValidationResult>> ToAsync(Func<T, ValidationResult> action)
    {
        return value => ValueTask.FromResult(action(value));
    }

    public AsyncValidator(Func<T, ValidationResult> action)
    {
        // Only this constructor records a method name, so debugging details are null for
        // validators built from an asynchronous delegate.
        _debuggingDetails = action.Method.Name;
        _asyncAction = ToAsync(action);
    }

    public AsyncValidator(Func<T, ValueTask<ValidationResult>> asyncAction)
    {
        _asyncAction = asyncAction;
    }

    string IDebuggingInfo.GetDebuggingDetails()
    {
        return _debuggingDetails;
    }

    public ValueTask<ValidationResult> ValidateAsync(T value)
    {
        return _asyncAction(value);
    }

    public ValueTask<ValidationResult> ValidateAsync(object value)
    {
        // A value that is not a T throws InvalidCastException, and null throws when T is a value
        // type.
        return ValidateAsync((T)value);
    }
}
