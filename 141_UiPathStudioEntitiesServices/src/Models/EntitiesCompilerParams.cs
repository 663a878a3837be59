using System;
using System.Collections.Generic;

namespace UiPath.Studio.Entities.Models
{
    /// <summary>
    /// What the entities assembly is compiled from: its namespace and the entities it holds.
    /// </summary>
    [Serializable]
    public sealed class EntitiesCompilerParams
    {
        public string Namespace { get; set; }

        public IReadOnlyCollection<string> EntityNames { get; set; }
    }
}
