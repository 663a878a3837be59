using Abp.Domain.Uow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// Clears entities out of folders in batches of batchSize rows per step.
    /// </summary>
    public interface IDeleteFromFolder
    {
        /// <summary>
        /// Start with the entities which need to be hard-deleted within a folder AND start deleting organization units
        /// We will be hard-deleting here Trigger, JobTemplate, Schedule, Job, EntryPoint, RobotSession
        /// </summary>
        Task DeleteFromFoldersAsync(IUnitOfWorkManager unitOfWorkManager, IEnumerable<long> organizationUnitIds, int batchSize);

        /// <summary>
        /// Start with the entities which don't need to be hard-deleted within a folder AND start deleting organization units
        /// We will be soft-deleting the rest of the entities here
        /// NonUniqueFolderFile is Hard-Deleted
        /// </summary>
        Task SoftDeleteFromFoldersAsync(IUnitOfWorkManager unitOfWorkManager, IEnumerable<long> organizationUnitIds, IEnumerable<(Type type, string organizationUnitIdPath)> childEntities, int batchSize);
    }
}
