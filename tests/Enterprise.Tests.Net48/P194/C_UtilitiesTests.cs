using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Runtime.Serialization;
using UiPath.Studio.Plugin.Workflow.Utilities;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The plug-in's helpers under its jobs: the text form of copied data, a business project's workspace workbooks.</summary>
    public class C_UtilitiesTests
    {
        [Fact]
        public void Data_put_in_its_text_form_comes_back_whole_and_a_cut_or_foreign_text_gives_none()
        {
            var text = Base64SerializationHelper.Serialize(new Copied { Name = "Assign", Count = 2 });

            var back = Base64SerializationHelper.Deserialize<Copied>(text);

            Assert.StartsWith("UPTF", text);
            Assert.Equal(("Assign", 2), (back.Name, back.Count));
            Assert.Null(Base64SerializationHelper.Deserialize<Copied>(text.Substring(0, text.Length - 1)));
            Assert.Null(Base64SerializationHelper.Deserialize<Copied>("UPTF00000004!!!!"));
            Assert.False(Base64SerializationHelper.IsValidFormat("Assign"));
            Assert.Null(Base64SerializationHelper.Serialize<Copied>(null));
        }

        [Fact]
        public void A_project_keeps_the_workspace_workbook_of_the_chosen_language_and_deletes_the_other_languages_of_it_only()
        {
            var folder = Path.Combine(Path.GetTempPath(), "c194", "p");
            var files = new MockFileSystem();
            foreach (var name in new[] { "Workspace.xlsx", "Workspace.fr.xlsx", "Workspace.de.xlsx", "Budget.fr.xlsx", "Workspace.fr.xaml" })
            {
                files.AddFile(Path.Combine(folder, name), new MockFileData(""));
            }

            BusinessWorkbookOptionsHelper.DeleteUnusedWorkspaceFiles(folder, "Workspace.fr.xlsx", files);

            Assert.Equal(new[] { "Budget.fr.xlsx", "Workspace.fr.xaml", "Workspace.fr.xlsx" }, Sorted(files.AllFiles));
            Assert.Equal("fr", BusinessWorkbookOptionsHelper.GetWorkbookLanguage(Path.Combine(folder, "Workspace.fr.xlsx")));
            Assert.Equal("en", BusinessWorkbookOptionsHelper.GetWorkbookLanguage(Path.Combine(folder, "Workspace.xlsx")));
        }

        private static string[] Sorted(IEnumerable<string> paths)
        {
            var list = new List<string>();
            foreach (var path in paths)
            {
                list.Add(Path.GetFileName(path));
            }

            list.Sort(System.StringComparer.Ordinal);
            return list.ToArray();
        }

        [DataContract]
        public class Copied
        {
            [DataMember] public string Name { get; set; }

            [DataMember] public int Count { get; set; }
        }
    }
}
