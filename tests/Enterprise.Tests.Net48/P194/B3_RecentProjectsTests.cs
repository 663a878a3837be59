using System;
using System.Xml.Linq;
using UiPath.Project;
using UiPath.Studio.App.Project;
using UiPath.Studio.Contracts.Recents;
using UiPath.Studio.Plugin.Workflow.Recents;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The recent projects list of the development profile: an entry written, read back, and the entries of older versions.</summary>
    public class B3_RecentProjectsTests
    {
        private static readonly DevelopmentRecentProjectsSerializer Serializer = new DevelopmentRecentProjectsSerializer(null);

        [Fact]
        public void A_written_library_template_entry_reads_back_with_its_kind_and_the_template_library_icon_of_its_language()
        {
            var entry = new XElement("Document");
            var data = new DocumentReferenceData
            {
                Name = "Invoices",
                Description = "Reads invoices",
                Location = new Uri("file:///C:/Robots/Invoices/project.json"),
                LastOpenedDateTime = new DateTime(2026, 12, 1, 10, 0, 0),
                IsPinnedRecentDocument = true,
                Tag = new ProjectInfo { OutputType = "Library", Profile = "Development", ProjectLanguage = "CSharp", IsTemplate = true },
            };

            Assert.True(Serializer.TrySerialize(data, entry));
            Assert.True(Serializer.TryDeserialize(entry, out var read));

            Assert.Equal("Invoices", read.Name);
            Assert.True(read.IsPinnedRecentDocument);
            Assert.Equal(data.Location, read.Location);
            Assert.Equal("TemplateLibraryCSharpIcon", read.ImageKey);
            var project = Assert.IsType<ProjectInfo>(read.Tag);
            Assert.Equal(("Library", "Development", "CSharp", true), (project.OutputType, project.Profile, project.ProjectLanguage, project.IsTemplate));
        }

        [Theory]
        [InlineData("Library", "Development", "Library", "LibraryVBIcon")]
        [InlineData("Business", "Business", "Process", "BusinessProjectTemplateIcon")]
        [InlineData("Process", "Development", "Process", "ProcessVBIcon")]
        public void An_entry_of_an_older_version_takes_profile_and_output_type_from_its_project_type_and_is_visual_basic(string projectType, string profile, string outputType, string icon)
        {
            var entry = Entry();
            entry.Add(new XAttribute("ProjectType", projectType));

            Assert.True(Serializer.TryDeserialize(entry, out var read));

            var project = Assert.IsType<ProjectInfo>(read.Tag);
            Assert.Equal((profile, outputType, ExpressionLanguage.VisualBasic.ToString(), false), (project.Profile, project.OutputType, project.ProjectLanguage, project.IsTemplate));
            Assert.Equal(icon, read.ImageKey);
        }

        [Fact]
        public void An_entry_without_a_location_is_not_read()
        {
            var entry = Entry();
            entry.Attribute("Location").Remove();

            Assert.False(Serializer.TryDeserialize(entry, out var read));
            Assert.Null(read);
        }

        private static XElement Entry() => new XElement("Document",
            new XAttribute("Name", "Old"),
            new XAttribute("Description", ""),
            new XAttribute("Location", "file:///C:/Robots/Old/project.json"),
            new XAttribute("LastOpenedDateTime", "2020-01-02T03:04:05"));
    }
}
