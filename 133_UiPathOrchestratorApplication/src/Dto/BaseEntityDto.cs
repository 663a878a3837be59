using Abp.Application.Services.Dto;

namespace UiPath.Orchestrator.Application.Dto
{
    /// <summary>
    /// Base of the DTOs of the orchestrator's entities: the entity's id.
    /// </summary>
    public abstract class BaseEntityDto<TPrimaryKey> : EntityDto<TPrimaryKey>
    {
    }
}
