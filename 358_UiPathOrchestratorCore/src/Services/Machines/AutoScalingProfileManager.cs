/*
 * Manages auto-scaling profiles through the repository inherited from the entity manager base. It
 * offers per-machine soft deletion and bulk insertion with automatically assigned, audited ids.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Machine;

namespace UiPath.Orchestrator.Core.Services.Machines
{
    public class AutoScalingProfileManager : EntityManager<UiAutoScalingProfile>
    {
        public AutoScalingProfileManager(IUiPathRepository<UiAutoScalingProfile> autoscaleProfileRepository)
            : base(autoscaleProfileRepository)
        {
        }

        public async Task DeleteByMachineIdAsync(long machineId)
        {
            // Loads every matching profile into memory first, because the bulk soft delete takes
            // entity instances rather than a query.
            var profilesToDelete = await MainRepo.GetAll()
                .Where(x => x.MachineId == machineId)
                .ToListAsync();

            // Skips the repository call entirely when the machine has no profiles.
            if (profilesToDelete.Any())
            {
                await MainRepo.BulkSoftDeleteAsync(profilesToDelete, true, false);
            }
        }

        public Task BulkInsertAsync(IEnumerable<UiAutoScalingProfile> autoScalingProfiles)
            => MainRepo.BulkInsertAsync(
                autoScalingProfiles, BulkInsertOperationOptions.AutoIdAudited);

    }
}
