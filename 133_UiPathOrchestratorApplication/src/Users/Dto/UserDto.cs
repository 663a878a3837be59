using System;
using Abp.Application.Services.Dto;

namespace UiPath.Orchestrator.Application.Users.Dto
{
    /// <summary>
    /// An orchestrator user.
    /// </summary>
    public class UserDto : EntityDto<long>
    {
        public Guid? Key { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
    }
}
