/*
 * Describes a process package with its argument metadata and entry points; RequiresUserInteraction
 * defaults to true, and IsActive is left out of JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Application.Dto.Package
{
    public class ProcessDto : PackageDto
    {
        [JsonIgnore]
        public bool IsActive { get; set; }
        public ArgumentMetadata Arguments { get; set; }
        public bool RequiresUserInteraction { get; set; } = true;
        public bool SupportsMultipleEntryPoints { get; set; }
        public virtual IEnumerable<EntryPointDto> EntryPoints { get; set; }
    }
}
