using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Core.Services.Packaging
{
    /// <summary>
    /// Each call runs a new update of the open project's packages (<see cref="PackageOperationUpdate"/>) with the
    /// packages given.
    /// </summary>
    public class PackageOperationUpdateService : IPackageOperationUpdateService
    {
        private readonly Func<IEnumerable<ProjectPackage>, PackageOperationUpdate> _createUpdate;

        public PackageOperationUpdateService(Func<IEnumerable<ProjectPackage>, PackageOperationUpdate> createUpdate)
        {
            _createUpdate = createUpdate;
        }

        public Task<(bool? operationResult, IEnumerable<ProjectPackage> unstableReferences)> TryExecute(IEnumerable<ProjectPackage> packages, CancellationToken? cancellationToken)
            => _createUpdate(packages).TryExecute(cancellationToken ?? CancellationToken.None);
    }
}
