/*
 * Gives the page every translated string from the ValidationStation resources in the UI culture of
 * the thread that runs the call, and traces and rethrows any failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.ValidationStation.Properties;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Modules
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
                // The culture name is read on every call, so a later change to the thread's UI
                // culture changes what the next call returns.
                return _translationService.GetAllTranslations(UiPath_TorvaVio_ValidationStation.ResourceManager, Thread.CurrentThread.CurrentUICulture.Name);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }
    }
}
