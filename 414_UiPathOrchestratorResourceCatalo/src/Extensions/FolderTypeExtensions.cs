using System;
using UiPath.Orchestrator.DataContracts;
using ModelFolderType = UiPath.ResourceCatalogService.Core.FolderType;

namespace UiPath.Orchestrator.ResourceCatalog.Extensions
{
    public static class FolderTypeExtensions
    {
        /// <summary>
        /// Maps the orchestrator's folder type onto the catalog's; no type gives none.
        /// </summary>
        public static ModelFolderType? ToResourceCatalogFolderType(this FolderType? type) => type switch
        {
            null => null,
            FolderType.Standard => ModelFolderType.Standard,
            FolderType.Personal => ModelFolderType.Personal,
            FolderType.Virtual => ModelFolderType.Virtual,
            FolderType.Solution => ModelFolderType.Solution,
            FolderType.DebugSolution => ModelFolderType.DebugSolution,
            _ => throw new NotImplementedException()
        };
    }
}
