/*
 * Starts the template manager window as a standalone app. It reads the template storage path and
 * taxonomy file path from app settings and applies the light theme. It then builds a
 * FormTemplateStorage backed by an in-memory persistence object and opens TemplateManagerWindow
 * with a scrape engine filter that offers one engine. Templates and settings are held only as
 * strings inside that persistence object.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Windows;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.OCR.Contracts;
using UiPath.OCR.Contracts.Scrape;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Providers.Memory;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Views;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.ValidationStation.Host.Local;
using UiPath.TorvaVio.ValidationStation.Providers;
using UiPath.TorvaVio.WPF.Behaviors;
using UiPath.TorvaVio.ValidationStation.Host.Local.Providers;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.WPF.Theme;
using UiPath.TorvaVio.Localization;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager
{
    public partial class App
    {
        /// <summary>
        /// Runs the manager standalone, with in-memory template persistence and a single
        /// placeholder OCR engine, and with the signature and handwriting features turned off.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // ConfigurationManager.AppSettings returns null for a missing key, and neither path is
            // checked here before being passed on.
            var storageLocation = ConfigurationManager.AppSettings["TemplateStoragePath"];
            var taxonomyFileName = ConfigurationManager.AppSettings["TaxonomyFilePath"];
            // The theme is set up before the window is constructed.
            CustomThemeBehavior.SetupLightTheme();
            // A new GUID string is generated on every start and passed as the storage's second
            // argument.
            var templateStorage = new FormTemplateStorage(storageLocation, Guid.NewGuid().ToString(), new InMemoryPersistenceObject());
            // The window receives the taxonomy file path as read from settings, not a loaded
            // taxonomy.
            var window = new TemplateManagerWindow(taxonomyFileName, templateStorage, new FakeScrapeEngineFilter(), isSignatureFeatureEnabled: false, isHandwritingFeatureEnabled: false);
            window.Show();
        }

        private class InMemoryPersistenceObject : IFormTemplatesPersistenceObject
        {
            /// <summary>
            /// "[]" is an empty JSON array and "{}" an empty JSON object, so the first read finds
            /// no templates and no settings entries.
            /// </summary>
            public string SerializedTemplates { get; set; } = "[]";
            public string SerializedSettings { get; set; } = "{}";
        }

        private class FakeMicrosoftScrapeEngine : ScrapeEngineBase
        {
            /// <summary>
            /// DefaultDocumentEngine returns this name, and GetEngineByName matches against it.
            /// </summary>
            public override string Name => "Microsoft OCR";

            public override int Priority => 1;

            public override System.Activities.Activity CreateOcrEngineActivity(System.Activities.InArgument<System.Drawing.Image> imageArgument)
            {
                throw new NotImplementedException();
            }

            public override ScrapeControlBase GetScrapeControl()
            {
                return null;
            }

            public override Task<OcrActivityResult> ScrapeOCRAsync(System.Drawing.Bitmap image)
            {
                throw new NotImplementedException();
            }
        }

        private class FakeScrapeEngineFilter : IScrapeEngineFilter
        {
            /// <summary>
            /// Enumerable.First throws InvalidOperationException on an empty list; with the single
            /// registered engine this yields "Microsoft OCR".
            /// </summary>
            public string DefaultDocumentEngine => System.Linq.Enumerable.First(_engines).Name;

            public System.Collections.Generic.IReadOnlyCollection<ScrapeEngineBase> DocumentEngines => _engines;

            /// <summary>
            /// DocumentEngines returns this same list, typed as IReadOnlyCollection.
            /// </summary>
            private readonly System.Collections.Generic.List<ScrapeEngineBase> _engines = new System.Collections.Generic.List<ScrapeEngineBase>
            {
                new FakeMicrosoftScrapeEngine()
            };

            public ScrapeEngineBase GetEngineByName(string name)
            {
                // SingleOrDefault returns null for an unknown name and throws if two engines share
                // a name; the == comparison is ordinal and case-sensitive.
                return System.Linq.Enumerable.SingleOrDefault(_engines, e => e.Name == name);
            }
        }
    }
}
