/*
 * Settable list of config entries, the type GetConfigDataAsync returns.
 */
using System.Collections.Generic;

namespace UiPath.Semantic.Activities.Models
{
    internal interface IConfigData
    {
        List<IConfigDataEntry> Entries { get; set; }
    }
}
