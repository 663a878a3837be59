using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Application.Sessions.Dto
{
    [AutoMapFrom(typeof(UiTenant))]
    public class TenantLoginInfoDto : EntityDto
    {
        public string TenancyName { get; set; }

        public string Name { get; set; }

        public string Key { get; set; }
    }
}
