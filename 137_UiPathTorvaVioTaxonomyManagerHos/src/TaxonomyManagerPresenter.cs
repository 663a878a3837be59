using System.IO;

using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.TaxonomyManager.Contracts;

namespace UiPath.TorvaVio.TaxonomyManager.Host.Local
{
    /// <summary>
    /// Defines static methods to start the taxonomy Manager.
    /// </summary>
    static class TaxonomyManagerPresenter
    {
        static readonly string s_webAppRootFolder;

        /// <summary>
        /// The static constructor runs once per process, before the first call to Show, so CefSharp
        /// is initialized a single time however many windows are opened.
        /// </summary>
        static TaxonomyManagerPresenter()
        {
            // The web app folder is found relative to the directory of the assembly that holds
            // TaxonomyManagerService, not the working directory.
            s_webAppRootFolder = CefSharpPresenterUtils.GetWebAppRootFolder(Path.GetDirectoryName(typeof(TaxonomyManagerService).Assembly.Location), "taxonomy-manager");
            CefSharpPresenterUtils.InitializeCefSharp(CefSharpPresenterUtils.CreateSettings(s_webAppRootFolder, "//"));
        }

        /// <summary>
        /// Starts a GUI service in order to view and edit a taxonomy.
        /// </summary>
        public static void Show(ITaxonomyInfoProvider taxonomyInfoProvider, string taxonomyFilePath)
        {
            var service = new TaxonomyManagerService(taxonomyInfoProvider, s_webAppRootFolder, taxonomyFilePath);
            service.Start();
        }
    }
}
