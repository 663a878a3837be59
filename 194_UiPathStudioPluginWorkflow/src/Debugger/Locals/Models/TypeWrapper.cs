using System;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models
{
    /// <summary>
    /// A type of the designer's domain as the locals panel sees it, by its full name; sent across
    /// domains, so it is serializable. An empty one stands for a type that could not be found.
    /// </summary>
    [Serializable]
    public class TypeWrapper
    {
        public string FullTypeName { get; set; }
    }
}
