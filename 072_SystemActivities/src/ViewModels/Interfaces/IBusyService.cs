using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces
{
    /// <summary>
    /// Starting a scope turns the indication on and disposing it turns it off; ForceFinishAsync
    /// ends it without the owner's dispose, so owners must tolerate their scope already being
    /// finished.
    /// </summary>
    public interface IBusyService
    {
        /// <summary>
        /// Sets the busy indication on.
        /// Owner of the <see cref="BusyScope"/> returned by the method MUST dispose it to set the busy indication off.
        /// When the busy indication is on, the command line is disabled and no other command executions can be initiated by the user <para/>
        /// If an exception is thrown if the busyOptions are <see langword="null"/> or the <see cref="BusyOptions.Message"/> are empty
        /// </summary>
        /// <param name="options">the options that include the indication <see cref="BusyKind"/>, a message to be shown, the target <see cref="System.ComponentModel.INotifyPropertyChanged" /> sender that raises the change event and a list of property names that must be observed</param>
        /// <exception cref="ArgumentNullException">if busyOptions are <see langword="null"/></exception>
        /// <exception cref="ArgumentException">if the <see cref="BusyOptions.Message"/> are empty</exception>
        /// <returns> a <see cref="BusyScope"/> instance. Can be disposed by the caller in order to set busy indication off.</returns>
        ValueTask<IAsyncDisposable> BeginAsync(BusyOptions options);

        /// <summary>
        /// Stops the busy indication without waiting the owner to dispose the current <see cref="BusyScope"/>
        /// </summary>
        ValueTask ForceFinishAsync();

        /// <summary>
        /// Changes the busy indication message if it's visible. If busy indication is not visible, it has no effect.
        /// </summary>
        /// <param name="updatedOptions">new options for busy indication</param>
        ValueTask TryUpdateAsync(UpdateBusyOptions updatedOptions) => TryUpdateAsync(updatedOptions?.Message);

        /// <summary>
        /// Changes the busy indication message if it's visible. If busy indication is not visible, it has no effect.
        /// </summary>
        /// <param name="message">new message for busy indication</param>
        ValueTask TryUpdateAsync(string? message);
    }
}
