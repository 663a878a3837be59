using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models
{
    // A repeat of IConfigData, which IConfigData.cs declares the same.
#if DOM_OTHER_VERSION
    internal interface IConfigData
    {
        List<IConfigDataEntry> Entries { get; set; }
    }
#endif

    /// <summary>
    /// Exposes typed entries through the untyped interface; the interface setter drops entries not
    /// of TConfigDataEntry.
    /// </summary>
    internal class BaseDataConfig<TConfigDataEntry> : IConfigData where TConfigDataEntry : IConfigDataEntry
    {
        public List<TConfigDataEntry> Entries { get; set; }

        [JsonIgnore]
        List<IConfigDataEntry> IConfigData.Entries
        {
            // A fresh list is built on each get, so adding to it does not change Entries; a null
            // Entries throws.
            get => Entries.OfType<IConfigDataEntry>().ToList();
            set => Entries = value.OfType<TConfigDataEntry>().ToList();
        }
    }
}
