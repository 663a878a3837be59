using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using UiPath.Studio.Forms.Shared;
using Xunit;

namespace Enterprise.Tests.P350
{
    public class FormUiTranslationsUtilsTests
    {
        [Fact]
        public void The_texts_of_the_exact_ui_culture_are_returned_with_its_name_and_no_parent_fallback()
        {
            var dir = Path.Combine(Path.GetTempPath(), "p350-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Write(Path.Combine(dir, "Texts.resources"), ("Submit", "Submit"));
                Write(Path.Combine(dir, "Texts.de.resources"), ("Submit", "Senden"), ("Cancel", "Abbrechen"));
                var manager = ResourceManager.CreateFileBasedResourceManager("Texts", dir, null);

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                var (name, texts) = FormUiTranslationsUtils.GetIso18Info(manager);
                Assert.Equal("de", name);
                Assert.Equal(2, texts.Count);
                Assert.Equal("Senden", texts["Submit"]);

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
                (name, texts) = FormUiTranslationsUtils.GetIso18Info(manager);
                Assert.Equal("de-AT", name);
                Assert.Empty(texts);
                manager.ReleaseAllResources();
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                Directory.Delete(dir, true);
            }
        }

        private static void Write(string path, params (string Key, string Value)[] entries)
        {
            using var writer = new ResourceWriter(path);
            foreach (var (key, value) in entries)
                writer.AddResource(key, value);
        }
    }
}
