using System.Collections.Generic;

namespace UiPath.Orchestrator.Application.Dto
{
    /// <summary>
    /// Free-form named values (a queue item's content or output, a robot's execution settings).
    /// </summary>
    public class DynamicPropertiesDto
    {
        public IDictionary<string, object> DynamicProperties { get; set; } = new Dictionary<string, object>();
    }
}
