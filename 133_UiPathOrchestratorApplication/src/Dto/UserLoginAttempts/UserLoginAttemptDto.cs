using System;
using Abp.Application.Services.Dto;
using Abp.Authorization;

namespace UiPath.Orchestrator.Application.Dto.UserLoginAttempts
{
    /// <summary>
    /// One attempt of a user to log in: where from, with which client and browser, its result and
    /// when.
    /// </summary>
    public class UserLoginAttemptDto : EntityDto<long>
    {
        public long UserId { get; set; }

        public string ClientIpAddress { get; set; }

        public string ClientName { get; set; }

        public string BrowserInfo { get; set; }

        public AbpLoginResultType Result { get; set; }

        public DateTime CreationTime { get; set; }
    }
}
