using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Registers providers and sets the working folder for the chosen one.
    /// </summary>
    public interface ISourceControlService :
        ISourceControlInfoService
    {
        /// <summary>
        /// Returns all registered providers
        /// </summary>
        IEnumerable<ISourceControlProvider> EnumerateAvailableProviders();

        /// <summary>
        /// Adds a source control provider in the registry
        /// </summary>
        void RegisterSourceControlProvider(ISourceControlProvider provider);

        /// <summary>
        /// Connect to ta remote repo via a source control provider
        /// </summary>
        /// <param name="folder">the repo url</param>
        Task SetWorkingFolder(string folder);

        /// <summary>
        /// A unique key to register the Source Control page
        /// </summary>
        string TeamPageKey { get; }

        /// <summary>
        /// Indicates if the Add current project button can be pressed
        /// </summary>
        bool AddCurrentProjectCanExecute();
    }
}
