using Abp.Application.Services.Dto;

namespace UiPath.Orchestrator.Application.Dto.Releases
{
    /// <summary>
    /// A release: a process version deployed to an environment.
    /// </summary>
    public class ReleaseDto : EntityDto<long>
    {
        public string Key { get; set; }
        public string ProcessKey { get; set; }
        public string ProcessVersion { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsLatestVersion { get; set; }
        public long? EnvironmentId { get; set; }
        public EnvironmentDto Environment { get; set; }
        public string InputArguments { get; set; }
    }
}
