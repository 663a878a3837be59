/*
 * Widget contract: a type tag and string metadata, both settable.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IWidget
    {
        string Type { get; set; }
        Dictionary<string, string> Metadata { get; set; }
    }
}
