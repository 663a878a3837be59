/*
 * Saves all open documents on the dispatcher, then asks the find-references service for an index
 * that maps each workflow id to the activities holding object references. For each workflow in
 * that index, it passes the activity ids to the designer service to refresh their library content.
 * The set-based overload can keep only activities whose referenced object id was requested. A null
 * index is traced and nothing is refreshed.
 */
using System;
using UiPath.Studio.Contracts;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Shared.Extensions;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserDesignerRefreshService : IObjectBrowserDesignerRefreshService
    {
        private readonly IObjectBrowserDesignerService _designerService;
        private readonly IFindObjectReferencesService _findObjectReferencesService;
        private readonly IDocumentService _documentService;
        private readonly IDispatcherService _dispatcher;

        public ObjectBrowserDesignerRefreshService(IFindObjectReferencesService findObjectReferencesService, IObjectBrowserDesignerService designerService, IDocumentService documentService, IDispatcherService dispatcher)
        {
            _findObjectReferencesService = findObjectReferencesService;
            _designerService = designerService;
            _documentService = documentService;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Passes a null reference and applies no filter to the results.
        /// </summary>
        public Task RefreshLibraryContent(CancellationToken ct) => RefreshLibraryContent((string)null, ct);

        public async Task RefreshLibraryContent(string objectReference, CancellationToken ct)
        {
            // The save runs through the dispatcher and is awaited, so the reference search starts
            // only after it completes.
            await _dispatcher.InvokeAsync(() => _documentService.SaveAll());

            var index = await _findObjectReferencesService.FindReferencesAsync(new FindObjectReferencesArgs(objectReference), ct);
            await RefreshForResults(index);
        }

        public async Task RefreshLibraryContent(IReadOnlyCollection<string> objectReferences, CancellationToken ct)
        {
            await _dispatcher.InvokeAsync(() => _documentService.SaveAll());

            // A null collection yields null args content and, on the next line, a null filter.
            var index = await _findObjectReferencesService.FindReferencesAsync(new FindObjectReferencesArgs(objectReferences?.ToArray()), ct);
            // The requested references become a set filter; for example, requesting {"A"} when the
            // search also reports activities referencing "B" refreshes only the "A" activities.
            await RefreshForResults(index, objectReferences?.ToHashSet());
        }

        /// <summary>
        /// With a null referenceFilter every activity in the index is kept.
        /// </summary>
        private async Task RefreshForResults(IDictionary<string, IReadOnlyCollection<IFindActivityWithReferenceResult>> index, ISet<string> referenceFilter = null)
        {
            if (index is null)
            {
                Trace.TraceError($"{nameof(RefreshLibraryContent)}: find retured null");
                return;
            }

            // Workflows are refreshed one after another, each awaited before the next starts.
            foreach (var (workflowId, activitiesWithReference) in index)
            {
                // A workflow whose activities are all filtered out is still refreshed, with an
                // empty id list.
                await _designerService.RefreshLibraryContent(workflowId, activitiesWithReference
                    .Where(a => referenceFilter?.Contains(a.ObjectReference.ObjectId) ?? true)
                    .Select(s => s.Activity.Id)
                    .ToList());
            }
        }
    }
}
