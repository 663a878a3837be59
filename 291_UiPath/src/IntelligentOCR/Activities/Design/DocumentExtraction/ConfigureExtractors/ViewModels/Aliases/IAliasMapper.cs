using System;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.Aliases
{
    /// <summary>The aliases that the extractors of a scope get, by extractor id; raises AliasChanged with the new alias.</summary>
    internal interface IAliasMapper
    {
        event EventHandler<string> AliasChanged;

        void RegisterAlias(string id, string alias);

        void DeleteMapping(string id);

        bool IsAliasValid(string id, string alias);

        bool TryGetAlias(string id, out string alias);
    }
}
