/*
 * Window view model for schema matching. It exposes a collection view of matching entries,
 * drop-down source entries, query elements, the mapper operation and a debug flag. It takes
 * notifications about matching updates, query results and pill order, and highlights source
 * elements.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISchemaMatchingViewModel : IWindowViewModel
    {
        CollectionViewSource MatchingEntriesViewSource { get; }

        bool EnableDebugMode { get; }

        IMapperOperation Operation { get; }

        ObservableCollection<DropDownEntryViewModel> DropDownSourceEntries { get; }

        IEnumerable<QueryElementViewModel> QueryElements { get; }

        void NotifySchemaMatchingUpdated(SchemaMatching schemaMatching);

        void HighlightSource(ISchemaElement element, bool isHighlighted);

        /// <summary>
        /// Fetches a lazy source schema for a query string asynchronously; the token can cancel it.
        /// </summary>
        Task<Schema> GetLazySourceSchemaAsync(string query, CancellationToken token);

        void NotifyQueryResultsUpdated(QueryElementViewModel queryElement, bool isAssigned = false);

        void NotifyPillsOrderUpdated();
    }
}
