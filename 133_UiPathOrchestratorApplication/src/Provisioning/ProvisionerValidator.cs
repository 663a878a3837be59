using System.Threading.Tasks;
using Abp.Dependency;
using Abp.UI;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Application.Users.Dto;

namespace UiPath.Orchestrator.Application.Provisioning
{
    /// <summary>
    /// Refuses a user change that can't be provisioned: a user needs a name, an unattended
    /// session needs the unattended robot's login, and a robot login can't be another user's.
    /// </summary>
    public class ProvisionerValidator : ITransientDependency
    {
        private readonly RobotsService _robotsService;

        public ProvisionerValidator(RobotsService robotsService)
        {
            _robotsService = robotsService;
        }

        public async Task ValidateUserChangeAsync(UserDto userDto)
        {
            if (string.IsNullOrWhiteSpace(userDto.UserName))
            {
                throw new UserFriendlyException("The user name is required.");
            }

            if (userDto.MayHaveUnattendedSession && string.IsNullOrWhiteSpace(userDto.UnattendedRobot?.UserName))
            {
                throw new UserFriendlyException("An unattended robot needs the login it runs with.");
            }

            foreach (var login in new[] { userDto.RobotProvision?.UserName, userDto.MayHaveUnattendedSession ? userDto.UnattendedRobot.UserName : null })
            {
                if (!string.IsNullOrWhiteSpace(login) && await _robotsService.FindByLoginAsync(login, userDto.Id) != null)
                {
                    throw new UserFriendlyException($"The robot login {login} belongs to another user.");
                }
            }
        }
    }
}
