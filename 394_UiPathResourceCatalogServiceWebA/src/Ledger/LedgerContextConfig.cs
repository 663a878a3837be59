/*
 * Settings holder with one settable database schema name.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ResourceCatalogService.Web.Api.Ledger
{
    [ExcludeFromCodeCoverage]
    public class LedgerContextConfig
    {
        public string DbSchema { get; set; }
    }
}
