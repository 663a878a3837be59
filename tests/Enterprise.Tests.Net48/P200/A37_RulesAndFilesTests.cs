using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Validation;
using Xunit;

namespace Enterprise.Tests.P200
{
    /// <summary>The rules and file helpers that the workflow plug-in's dialogs and refactorings rest on.</summary>
    public class A37_RulesAndFilesTests
    {
        [Fact]
        public void A_resource_name_must_be_a_Visual_Basic_identifier()
        {
            Assert.False(VbIdentifierValidationRules.CheckIsEmpty(" ").IsValid);
            Assert.True(VbIdentifierValidationRules.CheckIsEmpty("Total").IsValid);
            Assert.True(VbIdentifierValidationRules.HasInvalidCharacters("Total_2").IsValid);
            Assert.False(VbIdentifierValidationRules.HasInvalidCharacters("2Total").IsValid);
            Assert.False(VbIdentifierValidationRules.HasInvalidCharacters("To tal").IsValid);
            Assert.False(VbIdentifierValidationRules.HasInvalidCharacters("Total-2").IsValid);
        }

        [Fact]
        public void A_template_project_name_is_checked_as_a_new_project_name_under_its_property()
        {
            var values = new Dictionary<string, object> { ["DefaultProjectName"] = "Invoices" };
            Assert.True(NewProjectValidationRules.CheckProjectName(values, "DefaultProjectName").IsValid);

            values["DefaultProjectName"] = "In/voices";
            Assert.False(NewProjectValidationRules.CheckProjectName(values, "DefaultProjectName").IsValid);

            values["DefaultProjectName"] = "";
            var empty = NewProjectValidationRules.CheckProjectName(values, "DefaultProjectName");
            Assert.False(empty.IsValid);
            Assert.Contains("DefaultProjectName", empty.ErrorMessage);
        }

        [Fact]
        public void The_safe_listing_finds_the_matching_files_below_and_skips_a_folder_it_cannot_read()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/p/Main.xaml", new MockFileData(""));
            fileSystem.AddFile("/p/Flows/Sub.xaml", new MockFileData(""));
            fileSystem.AddFile("/p/Flows/notes.txt", new MockFileData(""));

            var all = fileSystem.Directory.EnumerateFilesSafe("/p", "*.xaml", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n);
            var top = fileSystem.Directory.EnumerateFilesSafe("/p", "*.xaml", SearchOption.TopDirectoryOnly).Select(Path.GetFileName);
            var missing = fileSystem.Directory.EnumerateFilesSafe("/gone", "*.xaml", SearchOption.AllDirectories);

            Assert.Equal(new[] { "Main.xaml", "Sub.xaml" }, all);
            Assert.Equal(new[] { "Main.xaml" }, top);
            Assert.Empty(missing);
        }
    }
}
