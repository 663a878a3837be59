using Abp.Application.Services.Dto;

namespace UiPath.Orchestrator.Application.Dto
{
    /// <summary>
    /// A group of robots that releases run on.
    /// </summary>
    public class EnvironmentDto : EntityDto<long>
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
