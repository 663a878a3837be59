using System;
using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// A stored media file (such as a recording), keyed by a GUID.
    /// </summary>
    public class UiMediaFile : Entity<Guid>
    {
    }
}
