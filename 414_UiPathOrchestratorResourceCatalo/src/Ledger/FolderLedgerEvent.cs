/*
 * Holds the folder fields of a ledger event and turns them into a resource catalog FolderModel.
 * Name maps to DisplayName, EntityKey to Key, and the nullable folder type goes through an
 * extension conversion.
 */
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.ResourceCatalog.Extensions;
using UiPath.ResourceCatalogService.Client.Models;

namespace UiPath.Orchestrator.ResourceCatalog.Ledger
{
    public class FolderLedgerEvent : NamedEntityResourceCatalogLedgerEvent<FolderModel>
    {
        public string? Code { get; set; }
        public string? FullyQualifiedName { get; set; }
        public FolderType? FolderType { get; set; }

        /// <summary>
        /// The topic is prefixed with "folders.", so a Topic of "update" gives "folders.update".
        /// </summary>
        public override string GetEntityName() => $"folders.{Topic}";

        public override FolderModel BuildResxEntity() => new()
        {
            AccountKey = AccountKey,
            Code = Code,
            DisplayName = Name,
            Key = EntityKey,
            FullyQualifiedName = FullyQualifiedName,
            Type = FolderType.ToResourceCatalogFolderType()
        };
    }
}
