using System.Threading;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces.Callbacks;

public interface IViewModelActionCallbackFactory
{
    /// <summary>
    /// Lets callers test for an argument type before calling Create.
    /// </summary>
    bool Supports<TCallbackArguments>() where TCallbackArguments : ViewModelCallbackArguments;

    /// <summary>
    /// Creates a view-model callback from the specified callback.
    /// </summary>
    [Obsolete("Use the overload that accepts a CancellationToken.")]
    ViewModelActionCallback<TCallbackArguments> Create<TCallbackArguments>(Func<TCallbackArguments, Task> callback)
        where TCallbackArguments : ViewModelCallbackArguments;

    /// <summary>
    /// Creates a view-model callback from the specified callback.
    /// </summary>
    ViewModelActionCallback<TCallbackArguments> Create<TCallbackArguments>(Func<TCallbackArguments, CancellationToken, Task> callback)
        where TCallbackArguments : ViewModelCallbackArguments => Create<TCallbackArguments>(args => callback(args, CancellationToken.None));
}

public class LinkClickArguments : ViewModelCallbackArguments
{
    /// <summary>
    /// Setters are internal, so only this assembly fills in the link details.
    /// </summary>
    public string Href { get; internal set; }
    public string Target { get; internal set; }
    public string Text { get; internal set; }
    public string Rel { get; internal set; }
}

/// <summary>
/// Arguments for a view-model callback.
/// </summary>
public abstract class ViewModelCallbackArguments
{
    /// <summary>
    /// The internal constructor means only this assembly can define argument types.
    /// </summary>
    internal ViewModelCallbackArguments() { }
}
