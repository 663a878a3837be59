using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Core.Services.Packaging
{
    /// <summary>
    /// Sets the open project's package references to the given ones and installs them.
    /// </summary>
    public interface IPackageOperationUpdateService
    {
        /// <summary>
        /// The outcome (null when the update did not run to an end) and the references that could not
        /// be installed.
        /// </summary>
        Task<(bool? operationResult, IEnumerable<ProjectPackage> unstableReferences)> TryExecute(IEnumerable<ProjectPackage> packages, CancellationToken? cancellationToken);
    }
}
