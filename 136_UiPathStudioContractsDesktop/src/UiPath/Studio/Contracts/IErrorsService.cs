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
    }

    /// <summary>
    /// The errors panel's services.
    /// </summary>
    public interface IErrorsServicesRepository
    {
        /// <summary>Brings the errors panel forward.</summary>
        void FocusErrors();
    }
}
