using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Machine;

namespace UiPath.Orchestrator.Core.Services.Machines
{
    /// <summary>
    /// Manages the machines.
    /// </summary>
    public class MachineManager : EntityManager<UiMachine>
    {
        public MachineManager(IUiPathRepository<UiMachine> machineRepository)
            : base(machineRepository)
        {
        }

        /// <summary>
        /// The first machine that matches, or null.
        /// </summary>
        public Task<UiMachine> GetInstanceAsync(Expression<Func<UiMachine, bool>> predicate)
            => MainRepo.GetAll().FirstOrDefaultAsync(predicate);
    }
}
