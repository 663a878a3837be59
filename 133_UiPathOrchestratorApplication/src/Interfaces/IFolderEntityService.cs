/*
 * Contract for loading a list of FolderEntityDto wrappers around TDto items for a collection of
 * Guid keys.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;

namespace UiPath.Orchestrator.Application.Interfaces
{
    public interface IFolderEntityService<TDto> where TDto : class
    {
        Task<IEnumerable<FolderEntityDto<TDto>>> GetListAsync(ICollection<Guid> keys);
    }
}
