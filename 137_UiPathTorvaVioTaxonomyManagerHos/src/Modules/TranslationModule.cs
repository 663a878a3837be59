/*
 * Object registered with the browser as "translationModule". It returns every translated string
 * from the taxonomy manager's resources for the current thread's UI culture, and logs and rethrows
 * any failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.TaxonomyManager.Properties;

namespace UiPath.TorvaVio.TaxonomyManager.Host.Local.Modules
{
    internal class TranslationModule
    {
        private readonly ITranslationService _translationService;

        public TranslationModule(ITranslationService translationService)
        {
            _translationService = translationService;
        }

        public IEnumerable<TranslatedString> GetTranslations()
        {
            try
            {
                // The culture name, such as "en-US", is read on the calling thread at each call.
                return _translationService.GetAllTranslations(UiPath_TorvaVio_TaxonomyManager.ResourceManager, Thread.CurrentThread.CurrentUICulture.Name);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }
    }
}
