/*
 * Opens the taxonomy manager for a taxonomy stored under the current directory. It wires a
 * FileTaxonomyProvider into a TaxonomyEditor and a TaxonomyInfoProvider, then loads the taxonomy
 * once to check that it can be edited. Only then does it show the window, which blocks until the
 * user closes it. Load failures and unsupported content are reported in a message box instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.TaxonomyManager.Providers;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using TaxonomyManagerProperties = UiPath.TorvaVio.TaxonomyManager.Properties.UiPath_TorvaVio_TaxonomyManager;

namespace UiPath.TorvaVio.TaxonomyManager.Host.Local
{
    internal class TaxonomyManagerStarter
    {
        public async Task StartTaxonomyManager(string taxnonomyRelativePath)
        {
            // Path.Combine returns the second argument alone when it is rooted, so an absolute
            // path skips the current directory.
            string taxonomyStoragePath = Path.Combine(Directory.GetCurrentDirectory(), taxnonomyRelativePath);

            var taxonomyEditor = new TaxonomyEditor(new FileTaxonomyProvider(taxonomyStoragePath));
            var taxonomyInfoProvider = new TaxonomyInfoProvider(taxonomyEditor);
            // ConfigureAwait(true) resumes on the captured context, so the window is created on
            // the original thread.
            if (await CheckTaxonomyManagerPrerequisites(taxonomyStoragePath, taxonomyInfoProvider).ConfigureAwait(true))
            {
                TaxonomyManagerPresenter.Show(taxonomyInfoProvider, taxonomyStoragePath);
            }
        }

        private async Task<bool> CheckTaxonomyManagerPrerequisites(string taxonomyStoragePath, TaxonomyInfoProvider taxonomyInfoProvider)
        {
            try
            {
                var taxonomyInfo = await taxonomyInfoProvider.GetTaxonomyInfo(CancellationToken.None);

                // documentTypeId names the document type that has a table-typed column, and the
                // message shows it.
                if (TaxonomyValidator.HasColumnsOfTypeTable(taxonomyInfo.GetAllDocumentTypes(), out string documentTypeId))
                {
                    MessageBox.Show(
                        string.Format(TaxonomyManagerProperties.Error_CannotLoadTaxonomyWithColumnsOfTypeTable, documentTypeId));
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or checking is logged and shown with the storage
                // path and the exception message, and the manager is not opened.
                Trace.TraceError(ex.ToString());
                MessageBox.Show(
                    string.Format(TaxonomyManagerProperties.Error_StartingTaxonomyManager_Message, taxonomyStoragePath, ex.Message),
                    TaxonomyManagerProperties.Error_StartingTaxonomyManager_Caption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                return false;
            }
            return true;
        }
    }
}
