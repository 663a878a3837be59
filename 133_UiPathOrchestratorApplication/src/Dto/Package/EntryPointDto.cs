using System;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using UiPath.Orchestrator.Packages.EntryPoints;

namespace UiPath.Orchestrator.Application.Dto.Package
{
    /// <summary>
    /// A startable workflow of a process package, with its argument definitions.
    /// </summary>
    [AutoMapFrom(typeof(UiPackageEntryPoint))]
    public class EntryPointDto : EntityDto<long>
    {
        public Guid UniqueId { get; set; }

        public string Path { get; set; }

        public string InputArguments { get; set; }

        public string OutputArguments { get; set; }
    }
}
