extern alias P084;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using P084::UiPath.TorvaVio.Data.Extraction;
using P084::UiPath.TorvaVio.Data.Providers.Memory;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.ValidationStation.Host.Local.Modules;
using UiPath.TorvaVio.ValidationStation.Host.Local.Providers;
using UiPath.TorvaVio.ValidationStation.Integration.TableProcessing;
using Xunit;

namespace Enterprise.Tests.P082
{
    /// <summary>
    /// The station's window, its document module and its service hold WPF types, which don't load
    /// under Mono: they are followed through the code. The format, telemetry, translation and
    /// user settings modules that the page calls are tested here.
    /// </summary>
    public class ValidationStationHostTests
    {
        private const string DocumentId = "doc-1";

        [Fact]
        public void Format_module_parses_derived_values_and_refuses_an_unknown_type()
        {
            var store = new MemoryContentProvider(null, new ExtractedData(DocumentId, 3, null), (ClassifierResult)null, null, "Invoice 42");
            var module = new FormatModule(TableProcessingDispatcherFactory.Create(), store);

            var derived = JArray.Parse(module.GetDerivedParts("1,234.50", "en", "number", null));
            Assert.NotEmpty(derived);

            // The type is matched case-sensitively.
            Assert.Equal("Unsupported type", Assert.Throws<Exception>(() => module.GetDerivedParts("x", "en", "Number", null)).Message);
        }

        [Fact]
        public void Telemetry_is_kept_per_document_and_empty_telemetry_is_refused()
        {
            var module = new TelemetryModule(new TelemetryProvider());

            module.SubmitTelemetry(DocumentId, "{\"clicks\":1}");
            module.SubmitTelemetry(DocumentId, "{\"clicks\":2}");
            Assert.Equal("{\"clicks\":2}", module.GetTelemetry(DocumentId));

            Assert.ThrowsAny<ArgumentException>(() => module.SubmitTelemetry("doc-2", ""));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => module.GetTelemetry("doc-2"));
        }

        [Fact]
        public void Translation_module_gives_the_station_texts()
        {
            var translations = new TranslationModule(new TranslationService()).GetTranslations().ToList();

            Assert.Equal(UiPath.TorvaVio.ValidationStation.Properties.UiPath_TorvaVio_ValidationStation.WindowTitle, translations.Single(t => t.Key == nameof(UiPath.TorvaVio.ValidationStation.Properties.UiPath_TorvaVio_ValidationStation.WindowTitle)).Translation);
        }

        [Fact]
        public void User_settings_give_the_page_the_theme_and_the_ui_culture()
        {
            var settings = JObject.Parse(new UserSettingsModule().GetSettings());

            Assert.Equal(System.Threading.Thread.CurrentThread.CurrentUICulture.Name, (string)settings["UiCulture"]);
            Assert.NotNull(settings["Theme"]);
        }
    }
}
