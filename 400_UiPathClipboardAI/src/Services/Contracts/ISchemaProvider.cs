/*
 * Holds the current source and destination schemas with their contexts and raises
 * SourceSchemaChanged or DestinationSchemaChanged. Schemas are loaded from a request, from
 * contexts, lazily, or from a cache. Lazy source loading and destination reloading are async and
 * cancellable, while the reset, confirm and cache methods are synchronous.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISchemaProvider
    {
        event EventHandler SourceSchemaChanged;

        event EventHandler DestinationSchemaChanged;

        Schema SourceSchema { get; }

        Schema DestinationSchema { get; }

        ISchemaContext Source { get; }

        ISchemaContext Destination { get; }

        void LoadSchema(LoadSchemaRequest request);

        void LoadSourceSchema(ISchemaContext source);

        void LoadDestinationSchema(ISchemaContext destination);

        Task LoadLazySourceSchemaAsync(CancellationToken token);

        /// <summary>
        /// This overload also takes a string array named destination alongside the token.
        /// </summary>
        Task LoadLazySourceSchemaAsync(string[] destination, CancellationToken token);

        Task ReloadDestinationSchemaAsync(CancellationToken token);

        void ResetSourceSchemaCache();

        /// <summary>
        /// Loads the source from the cache using a detection type together with a file page range.
        /// </summary>
        void LoadSourceSchemaFromCache(DetectionTypeData detectionTypeData, FilePageRange filePageRange);

        void ConfirmSourceSchema();

        void ResetSourceSchema();

        void ResetDestinationSchema();
    }
}
