using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Form.Host.Local;
using UiPath.Form.Host.Local.JsBindingModules;
using Xunit;

namespace Enterprise.Tests.P399
{
    /// <summary>
    /// The designer's themes and templates, kept per activity under the user's documents, and the
    /// web contents shipped beside the host; the activity and the host's folder are process-wide,
    /// so these tests stay in one class.
    /// </summary>
    public class FileModuleTests : IDisposable
    {
        private static readonly string Documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        private readonly string _activity = "formtest" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly bool _hadUiPathFolder = Directory.Exists(Path.Combine(Documents, "UiPath"));

        private string ActivityFolder => Path.GetFullPath(Path.Combine(Documents, @"UiPath\Activities\" + char.ToUpperInvariant(_activity[0]) + _activity.Substring(1)));

        public void Dispose()
        {
            foreach (var folder in new[] { ActivityFolder, ActivityFolder + @"\Themes", ActivityFolder + @"\Templates" })
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }

            if (!_hadUiPathFolder && Directory.Exists(Path.Combine(Documents, "UiPath")) &&
                !Directory.EnumerateFiles(Path.Combine(Documents, "UiPath"), "*", SearchOption.AllDirectories).Any())
                Directory.Delete(Path.Combine(Documents, "UiPath"), true);
        }

        [Fact]
        public void Custom_themes_are_saved_listed_and_deleted_per_activity()
        {
            FileModule.SetActivity(_activity.ToUpperInvariant());

            Assert.True(FileModule.SaveTheme("{\"Name\":\"Sea\",\"primary\":\"#036\"}", "Sea"));
            Assert.True(FileModule.SaveTheme("{\"Name\":\"Sand\"}", "Sand"));
            var themes = FileModule.GetAvailableCustomThemes().OrderBy(t => t.Name).ToList();

            Assert.Equal(new[] { "Sand", "Sea" }, themes.Select(t => t.Name));
            Assert.Equal("#036", (string)themes[1].Settings["primary"]);

            // A blank theme only removes the saved one.
            Assert.True(FileModule.SaveTheme(" ", "Sand"));
            Assert.True(FileModule.DeleteTheme("Sea"));
            Assert.Empty(FileModule.GetAvailableCustomThemes());
        }

        [Fact]
        public void Theme_names_that_leave_the_themes_folder_are_refused_and_an_unset_activity_throws()
        {
            FileModule.SetActivity(_activity);
            Assert.True(FileModule.SaveTheme("{\"Name\":\"Sea\"}", "Sea"));

            Assert.False(FileModule.SaveTheme("{\"Name\":\"Out\"}", "../../Out"));
            Assert.False(FileModule.DeleteTheme("../Sea"));
            Assert.False(File.Exists(Path.Combine(ActivityFolder, "Out.utheme")));

            FileModule.SetActivity(null);
            Assert.Throws<Exception>(() => FileModule.SaveTheme("{}", "Sea"));
            Assert.Throws<Exception>(() => FileModule.GetAvailableCustomThemes());
        }

        [Fact]
        public void The_presenter_refuses_to_start_without_its_web_contents()
        {
            var error = Assert.Throws<TypeInitializationException>(() => FormPresenter.GetWebAppRootFolder());

            Assert.IsType<DirectoryNotFoundException>(error.InnerException);
        }

        [Fact]
        public async Task Shipped_templates_are_copied_when_their_version_differs()
        {
            var assemblyFolder = Path.GetDirectoryName(typeof(FormPresenter).Assembly.Location);
            var source = Path.GetFullPath(Path.Combine(Path.GetFullPath(Path.Combine(assemblyFolder, "..\\..\\content\\UI\\Templates\\")), _activity));
            var created = source;
            while (!Directory.Exists(Path.GetDirectoryName(created)))
                created = Path.GetDirectoryName(created);
            Directory.CreateDirectory(source);
            try
            {
                File.WriteAllText(Path.Combine(source, "version.txt"), "2");
                File.WriteAllText(Path.Combine(source, "Survey.json"), "first");
                Directory.CreateDirectory(Path.Combine(source, "Forms"));
                File.WriteAllText(Path.Combine(source, "Forms", "Intake.json"), "nested");
                FileModule.SetActivity(_activity);

                await FileModule.CopyTemplates();
                var copied = Path.Combine(Path.GetFullPath(ActivityFolder + "\\Templates"), "Survey.json");
                Assert.Equal("first", File.ReadAllText(copied));
                Assert.Equal("nested", File.ReadAllText(Path.Combine(Path.GetFullPath(ActivityFolder + "\\Templates"), "Forms", "Intake.json")));

                // The same version is not copied again; a new one is.
                File.WriteAllText(Path.Combine(source, "Survey.json"), "second");
                await FileModule.CopyTemplates();
                Assert.Equal("first", File.ReadAllText(copied));

                File.WriteAllText(Path.Combine(source, "version.txt"), "3");
                await FileModule.CopyTemplates();
                Assert.Equal("second", File.ReadAllText(copied));
            }
            finally
            {
                Directory.Delete(created, true);
            }
        }
    }
}
