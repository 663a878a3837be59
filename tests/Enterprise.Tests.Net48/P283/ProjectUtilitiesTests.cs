using System;
using System.Collections.Generic;
using System.IO;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Moq;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using Xunit;
using ServerTextChange = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.TextChange;

namespace Enterprise.Tests.P283
{
    /// <summary>The coded-workflow project utilities: the server's edits on a document, offsets in a closed file's text, a file's usings, source links.</summary>
    public class ProjectUtilitiesTests
    {
        [Fact]
        public void The_servers_edits_are_applied_as_one_change_at_offsets_of_the_text_before_any_of_them()
        {
            var edits = new List<(int Start, int End, string Text)>();
            var change = new Mock<ITextChange>();
            change.Setup(c => c.ReplaceText(It.IsAny<TextRange>(), It.IsAny<string>()))
                .Callback<TextRange, string>((range, text) => edits.Add((range.StartOffset, range.EndOffset, text)));
            var document = new Mock<IEditorDocument>();
            document.Setup(d => d.CurrentSnapshot).Returns(() => new TextSnapshot(null, "ab\ncd\nef"));
            document.Setup(d => d.CreateTextChange(It.IsAny<string>(), null)).Returns(change.Object);

            document.Object.ApplyChangesToDocument(new List<ServerTextChange>
            {
                new ServerTextChange { StartLine = 0, StartColumn = 1, EndLine = 0, EndColumn = 2, NewText = "X" },
                new ServerTextChange { StartLine = 2, StartColumn = 0, EndLine = 2, EndColumn = 2, NewText = "YZ" },
            });

            Assert.Equal(new[] { (1, 2, "X"), (6, 8, "YZ") }, edits);
            change.Verify(c => c.Apply(), Times.Once);
        }

        [Fact]
        public void A_rename_in_a_closed_file_finds_its_offsets_counting_each_line_with_its_newline()
        {
            var text = string.Join(Environment.NewLine, "ab", "cd", "ef");
            var nl = Environment.NewLine.Length;

            Assert.Equal((2 + nl + 1, 2 * (2 + nl) + 2), CodedWorkflowsProjectUtilities.OffsetFromChange(text, 1, 1, 2, 2));
        }

        [Fact]
        public void Only_the_leading_using_block_of_a_file_is_read_and_each_directive_is_kept_once()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "using System;\n\nusing System.Linq;\nnamespace A\n{\n    using System.Text;\n}\n");
            var usings = new HashSet<string> { "using System;" };
            try
            {
                CodedWorkflowsProjectUtilities.ReadUsingsLine(path, usings);
            }
            finally
            {
                File.Delete(path);
            }

            Assert.Equal(new[] { "using System;", "using System.Linq;" }, usings);
        }

        [Fact]
        public void Server_metadata_shared_source_symbols_and_package_files_are_source_links_and_project_files_are_not()
        {
            Assert.True("$metadata$/Project/System.String.cs".IsSourceLink());
            Assert.True(Path.Combine(Path.GetTempPath(), "OmnisharpSourceSymbols", "List.cs").IsSourceLink());
            Assert.True(Path.Combine("home", ".NuGet", "packages", "a", "B.cs").IsSourceLink());
            Assert.False(Path.Combine("home", "project", "Main.cs").IsSourceLink());
            Assert.False(((string)null).IsSourceLink());
        }
    }
}
