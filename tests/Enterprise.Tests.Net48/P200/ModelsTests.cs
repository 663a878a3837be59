using System.Linq;
using UiPath.Studio.App.Desktop.Browser.Models;
using UiPath.Studio.App.Desktop.Resources;
using UiPath.Studio.App.Dispose;
using Xunit;

namespace Enterprise.Tests.P200
{
    public class ModelsTests
    {
        [Fact]
        public void Resource_addresses_name_an_optional_assembly_a_dictionary_and_a_key()
        {
            var withAssembly = ResourceUriDefinition.FromUiPathUriString("uipath://Icons.Assembly;Resources/Icons/FolderIcon");
            Assert.Equal("Icons.Assembly", withAssembly.AssemblyName);
            Assert.Equal("Resources/Icons", withAssembly.DictionaryRelativePath);
            Assert.Equal("FolderIcon", withAssembly.DictionaryKey);
            Assert.Equal("pack://application:,,,/Icons.Assembly;component/Resources/Icons.xaml", withAssembly.DictionaryFullPath);

            Assert.Equal("pack://application:,,,/Themes.xaml", ResourceUriDefinition.FromUiPathUriString("uipath://Themes/Key").DictionaryFullPath);
            Assert.Null(ResourceUriDefinition.FromUiPathUriString("uipath://NoKey"));
            Assert.Null(ResourceUriDefinition.FromUiPathUriString("uipath://a;b;c/Key"));
            Assert.Null(ResourceUriDefinition.FromUiPathUriString("UIPATH://Themes/Key"));
            Assert.False(ResourceUriDefinition.IsUiPathUri(null));
        }

        [Fact]
        public void A_browser_folder_shows_only_its_folders_and_takes_over_another_items_place()
        {
            var root = new FolderItem("root", "/root", null);
            var folder = new FolderItem("docs", "/root/docs", root);
            root.Children.Add(new FileItem("a.txt", "/root/a.txt", root));
            root.AddChild(folder);

            Assert.Same(folder, root.GetChildren().Single());

            folder.SyncItem(new FolderItem("renamed", "/root/renamed", null));
            Assert.Equal("renamed", folder.Name);
            Assert.Null(folder.Parent);
            folder.CopyFrom(null);
            Assert.Equal("/root/renamed", folder.Path);
        }

        [Fact]
        public void A_disposable_action_runs_once()
        {
            var runs = 0;
            var action = new DisposableAction(() => runs++);
            action.Dispose();
            action.Dispose();
            Assert.Equal(1, runs);
        }
    }
}
