using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using UiPath.Orchestrator.Core.Model.Authentication;

namespace UiPath.Orchestrator.Application.Sessions.Dto
{
    [AutoMapFrom(typeof(UiUser))]
    public class UserLoginInfoDto : EntityDto<long>
    {
        public string Name { get; set; }

        public string Surname { get; set; }

        public string UserName { get; set; }

        public string EmailAddress { get; set; }
    }
}
