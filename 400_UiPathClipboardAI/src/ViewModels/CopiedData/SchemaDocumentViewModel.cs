/*
 * Holds the pages of a schema document and which one is selected, serving both the page-by-page
 * viewer and, through IImagesSource, the page images with boxes drawn on them. ExtractPages loads
 * the images for the indicated data and builds one page view model per image. Changing
 * SelectedPageIndex swaps SelectedPage and refreshes the next and previous commands. Highlight
 * moves the selection to the page holding an element when the current page lacks it.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;

namespace UiPath.ClipboardAI.ViewModels.CopiedData
{
    internal class SchemaDocumentViewModel : UiPath.UIAutomationNext.Activities.Design.ViewModels.BaseViewModel, IImagesSource
    {
        private readonly IIndicatedDataService _indicatedDataService;
        private readonly IImageDrawingService _imageDrawingService;

        private SchemaDocumentPageViewModel[]? _pages;
        private SchemaDocumentPageViewModel? _selectedPage;
        private int _numberOfPages;
        private int _selectedPageIndex;

        public SchemaDocumentViewModel(IIndicatedDataService indicatedDataService,
            IImageDrawingService imageDrawingService)
        {
            _indicatedDataService = indicatedDataService;
            _imageDrawingService = imageDrawingService;
            // Next is enabled only below the last index and previous only above 0; with 3 pages,
            // next is disabled at index 2.
            IncrementPageNumberCommand = new Command(
                () => { SelectedPageIndex += 1; },
                () => SelectedPageIndex < NumberOfPages - 1);
            DecrementPageNumberCommand = new Command(
                () => { SelectedPageIndex -= 1; },
                () => SelectedPageIndex > 0);
        }

        public Command IncrementPageNumberCommand { get; }

        public Command DecrementPageNumberCommand { get; }

        public SchemaDocumentPageViewModel[] Pages
        {
            // Holds null until ExtractPages first assigns it.
            get => _pages!;
            private set => SetIfChanged(value, ref _pages);
        }

        public SchemaDocumentPageViewModel? SelectedPage
        {
            get => _selectedPage;
            set => SetIfChanged(value, ref _selectedPage);
        }

        public int NumberOfPages
        {
            get => _numberOfPages;
            set => SetIfChanged(value, ref _numberOfPages);
        }

        public int SelectedPageIndex
        {
            get => _selectedPageIndex;
            set
            {
                if (!SetIfChanged(value, ref _selectedPageIndex))
                {
                    return;
                }

                UpdateSelectedPage();
            }
        }

        /// <summary>
        /// Asks every page for its drawn image; pages cache their drawing, so each page draws only
        /// on the first call.
        /// </summary>
        public string[] Images => Pages.Select(p => p.GetImageBase64WithBounds()).ToArray();

        /// <summary>
        /// Index maps IImagesSource onto SelectedPageIndex, so setting it runs the same page
        /// update.
        /// </summary>
        public int Index
        {
            get => SelectedPageIndex;
            set => SelectedPageIndex = value;
        }

        public Size ImageSize => SelectedPage?.ImageSize ?? Size.Empty;


        public async Task ExtractPages(ISchemaContext schemaContext, CancellationToken token)
        {
            var sourcePages =
                await _indicatedDataService.GetImagesAsync(schemaContext.IndicateData!, token);
            // A cancelled or empty result leaves an empty page array, with no pages and no
            // selected page.
            if (sourcePages.IsNullOrEmpty() || token.IsCancellationRequested)
            {
                Pages = Array.Empty<SchemaDocumentPageViewModel>();
                NumberOfPages = 0;
                SelectedPage = null;
                // The field is reset under SelectedPageIndex's name so its notification fires
                // without the setter's UpdateSelectedPage, which would index into the empty array.
                SetIfChanged(0, ref _selectedPageIndex, nameof(SelectedPageIndex));
                IncrementPageNumberCommand.RaiseCanExecuteChanged();
                DecrementPageNumberCommand.RaiseCanExecuteChanged();
                return;
            }

            var schema = schemaContext.Schema!;
            Pages = sourcePages.Select((img, idx) =>
                    new SchemaDocumentPageViewModel(schema, idx, img, _imageDrawingService)
                ).ToArray();
            NumberOfPages = Pages.Length;
            // An index beyond the new page count falls back to 0 through the setter, which updates
            // the page; for example, index 4 with 3 new pages becomes 0. Otherwise the setter
            // would see no change, so the page at the kept index is reselected from the new array
            // directly.
            if (NumberOfPages > 0)
            {
                if (SelectedPageIndex >= NumberOfPages)
                {
                    SelectedPageIndex = 0;
                }
                else
                {
                    UpdateSelectedPage();
                }
            }
        }

        public void Highlight(ISchemaElement schemaElement, bool isHighlighted)
        {
            // Nothing to highlight before pages exist or after an empty extraction.
            if (SelectedPage == null || NumberOfPages == 0)
            {
                return;
            }

            if (SelectedPage.HasElement(schemaElement))
            {
                SelectedPage.Highlight(schemaElement, isHighlighted);
            }
            else
            {
                // The first page holding the element is selected, which replaces SelectedPage
                // before the highlight is applied on it; an element on no page is ignored.
                var page = Pages.FirstOrDefault(p => p.HasElement(schemaElement));
                if (page == null)
                {
                    return;
                }

                SelectedPageIndex = Array.IndexOf(Pages, page);
                SelectedPage.Highlight(schemaElement, isHighlighted);
            }
        }

        public void ZoomIn(ISchemaElement schemaElement, bool isZoomed)
        {
            if (SelectedPage == null || NumberOfPages == 0)
            {
                return;
            }

            // Zoom applies only to the current page; an element on another page is left unchanged.
            SelectedPage.ZoomInto(schemaElement, isZoomed);
        }

        private void UpdateSelectedPage()
        {
            SelectedPage = Pages[_selectedPageIndex];
            IncrementPageNumberCommand.RaiseCanExecuteChanged();
            DecrementPageNumberCommand.RaiseCanExecuteChanged();
        }
    }
}
