using Abp.Domain.Entities;
using Abp.Events.Bus;

namespace UiPath.Core
{
    /// <summary>
    /// Event that is generated when the user asks to archive queue items
    /// </summary>
    public class ArchiveItemsEvent : EventData
    {
        
    }
}
