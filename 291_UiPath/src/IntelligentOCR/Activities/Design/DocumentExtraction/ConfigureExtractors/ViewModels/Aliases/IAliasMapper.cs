using System;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.Aliases
{
    /// <summary>
    /// The aliases of the extractors in the extraction configuration, one per extractor id.
    /// </summary>
    internal interface IAliasMapper
    {
        event EventHandler<string> AliasChanged;

        void RegisterAlias(string id, string alias);

        void DeleteMapping(string id);

        bool IsAliasValid(string id, string alias);

        bool TryGetAlias(string id, out string alias);
    }
}
