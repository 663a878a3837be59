using System.Collections.Generic;

namespace UiPath.Orchestrator.Application.Dto
{
    /// <summary>
    /// An entity together with the ids of the folders it belongs to.
    /// </summary>
    public class FolderEntityDto<TDto> where TDto : class
    {
        public TDto Entity { get; set; }

        public IEnumerable<long> FolderIds { get; set; }
    }
}
