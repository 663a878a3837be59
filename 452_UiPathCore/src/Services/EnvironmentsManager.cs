/*
 * Manages environments on top of EntityManager. Creates and updates first check that no other
 * environment has the same name. Deletes are refused while robots or releases still point at the
 * environment. It also adds robots to an environment and removes them. When a robot is removed,
 * its schedule targets are dropped first through ProcessSchedulesManager. Membership changes are
 * saved through the base update, so the name check is not run again.
 */
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.UI;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Resources;

namespace UiPath.Core.Services
{
    public class EnvironmentsManager : EntityManager<UiEnvironment>
    {
        private readonly IUiPathRepository<UiRobot> _robotsRepo;
        private readonly IReleasesRepository _releasesRepo;
        private readonly ProcessSchedulesManager _schedulesManager;

        public EnvironmentsManager(IUiPathRepository<UiEnvironment> environmentsRepo,
            IUiPathRepository<UiRobot> robotsRepo,
            IReleasesRepository releasesRepo,
            ProcessSchedulesManager schedulesManager)
            : base(environmentsRepo)
        {
            _robotsRepo = robotsRepo;
            _releasesRepo = releasesRepo;
            _schedulesManager=schedulesManager;
        }

        public override async Task<long> CreateAsync(UiEnvironment entity)
        {
            // Passing 0 as the current id excludes no stored environment, so any existing
            // environment with this name counts as a clash.
            await CheckUniqueEnvironmentName(entity.Name, 0);
            return await base.CreateAsync(entity);
        }

        public override async Task UpdateAsync(UiEnvironment entity)
        {
            // The entity's own id is excluded, so saving an environment under its unchanged name
            // does not clash with itself.
            await CheckUniqueEnvironmentName(entity.Name, entity.Id);
            await base.UpdateAsync(entity);
        }

        public override async Task DeleteAsync(long environmentId)
        {
            // Throws before the base delete runs, so an environment that is still in use is never
            // removed.
            await CheckNoRelatedEntitiesAttached(environmentId);
            await base.DeleteAsync(environmentId);
        }

        public async Task<IQueryable<UiRobot>> GetRobotsFromEnvironment(long id)
        {
            // Eager-loads the Robots navigation so that the collection is filled before it is
            // turned into a query.
            var env = await mainRepo.GetAsync(id, new[] {"Robots"});
            return env.Robots.AsQueryable();
        }

        public async Task AddRobotToEnvironment(long environmentId, long robotId)
        {
            // Loaded with tracking, because it must be attached to the environment's collection
            // and saved with it.
            var robot = await _robotsRepo.GetAsync(robotId, null, false);
            if (robot == null)
            {
                throw new UserFriendlyException(ErrorMessages.EntityDoesNotExist, "Robot");
            }

            // Tracked and loaded with Robots, so changes to the collection are picked up by the
            // update below.
            var env = await mainRepo.GetAsync(environmentId, new[] {"Robots"}, false);
            if (env == null)
            {
                throw new UserFriendlyException(ErrorMessages.EntityDoesNotExist, "Environment");
            }

            //If the robot is already added, no point in adding it again
            if (env.Robots.All(r => r.Id != robotId))
            {
                env.Robots.Add(robot);
            }

            // The base update is used on purpose, so that CheckUniqueEnvironmentName is skipped
            // for a change that only touches membership.
            await base.UpdateAsync(env);
        }

        public async Task RemoveRobotFromEnvironment(long environmentId, long robotId)
        {
            var env = await mainRepo.GetAsync(environmentId, new[] {"Robots"}, false);
            if (env == null)
            {
                throw new UserFriendlyException(ErrorMessages.EntityDoesNotExist, "Environment");
            }

            var robot = env.Robots.FirstOrDefault(r => r.Id == robotId);

            //First delete any schedules associated with the robot
            _schedulesManager.DeleteRobotScheduleTargets(robot);

            if (robot != null)
                env.Robots.Remove(robot);

            await base.UpdateAsync(env);
        }

        private async Task CheckUniqueEnvironmentName(string name, long currentId)
        {
            // For example, updating environment 5 named "Prod" looks for rows with an id other
            // than 5 and the name "Prod". Any match throws NameAlreadyUsed, formatted with that
            // name.
            var entities =
                await mainRepo.GetAllListAsync(e => e.Id != currentId && e.Name == name);

            if (entities.Count > 0)
            {
                throw new UserFriendlyException(string.Format(ErrorMessages.NameAlreadyUsed, name));
            }
        }

        private async Task CheckNoRelatedEntitiesAttached(long environmentId)
        {
            // The filter names a single id, so the count is 1 when that environment has at least
            // one robot, and 0 otherwise. A missing environment also gives 0.
            int robotsCount =
                await
                    mainRepo.CountAsync(
                        e => e.Id == environmentId && e.Robots.Any());

            if (robotsCount != 0)
            {
                throw new UserFriendlyException(L(Resources.ErrorMessages.EnvironmentHasRobots));
            }

            // Only environments with no robots reach this point. Any release that references the
            // environment blocks the delete.
            var releases = await _releasesRepo.FindAsync(r => r.EnvironmentId == environmentId,null,true);
            if (releases.Count() != 0)
            {
                throw new UserFriendlyException(L(Resources.ErrorMessages.EnvironmentHasReleases));
            }
        }
    }
}
