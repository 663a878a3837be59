using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The errors listed in the errors panel (the shell implements it).
    /// </summary>
    public interface IErrorsService
    {
        /// <summary>Removes the errors of the file.</summary>
        Task RemoveErrors(string filePath);

        void Clear();

        /// <summary>Lists the error (in the errors panel).</summary>
        void AddError(ErrorSource error);

        /// <summary>Raised for each error listed.</summary>
        event System.EventHandler<ErrorSource> ErrorAdded;
    }

    /// <summary>
    /// The errors panel's services.
    /// </summary>
    public interface IErrorsServicesRepository
    {
        /// <summary>Brings the errors panel forward.</summary>
        void FocusErrors();

        /// <summary>Removes the errors of every errors service.</summary>
        void Clear();

        /// <summary>Raised for each error that any of the errors services lists.</summary>
        event System.EventHandler<ErrorSource> ErrorAdded;

        /// <summary>Raised when a file's errors are removed (the file is named in the args).</summary>
        event UiPath.Shared.AsyncEventHandler<ErrorsRemovedEventArgs> ErrorsRemoved;

        /// <summary>Raised when every error is cleared.</summary>
        event System.EventHandler ErrorsCleared;
    }

    public static class ErrorsServiceExtensions
    {
        /// <summary>Lists each of the errors, in order.</summary>
        public static Task AddErrors(this IErrorsService errorsService, System.Collections.Generic.IEnumerable<ErrorSource> errors)
        {
            foreach (var error in errors)
            {
                errorsService.AddError(error);
            }

            return Task.CompletedTask;
        }
    }
}
