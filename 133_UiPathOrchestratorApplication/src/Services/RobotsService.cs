using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.Application.Dto.Robots;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Services
{
    /// <summary>
    /// The robots of the tenant's users: a user has at most one attended robot and one
    /// unattended robot (of the Unattended type).
    /// </summary>
    public class RobotsService : UiPathAppServiceBase
    {
        private readonly IRepository<UiRobot, long> _robots;

        public RobotsService(IRepository<UiRobot, long> robots)
        {
            _robots = robots;
        }

        /// <summary>
        /// The user's attended or unattended robot; null when it has none.
        /// </summary>
        public async Task<RobotDto> GetUserRobotAsync(long userId, bool attended)
        {
            var robot = await _robots.GetAll()
                .Where(r => r.UserId == userId && (r.Type == RobotType.Unattended) != attended)
                .FirstOrDefaultAsync();
            return robot == null ? null : Mapper.Map<RobotDto>(robot);
        }

        /// <summary>
        /// Another user's robot that signs in with the login; null when there is none.
        /// </summary>
        public async Task<RobotDto> FindByLoginAsync(string loginName, long exceptUserId)
        {
            var robot = await _robots.GetAll()
                .Where(r => r.Username == loginName && r.UserId != exceptUserId)
                .FirstOrDefaultAsync();
            return robot == null ? null : Mapper.Map<RobotDto>(robot);
        }

        public async Task<RobotDto> CreateAsync(RobotDto robotDto)
        {
            var robot = Mapper.Map<UiRobot>(robotDto);
            robotDto.Id = await _robots.InsertAndGetIdAsync(robot);
            return robotDto;
        }

        public async Task UpdateAsync(RobotDto robotDto)
        {
            var robot = await _robots.GetAsync(robotDto.Id);
            Mapper.Map(robotDto, robot);
            await _robots.UpdateAsync(robot);
        }

        public Task DeleteAsync(long robotId) => _robots.DeleteAsync(robotId);
    }
}
