using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using UiPath.Studio.Contracts.Desktop;
using Xunit;

namespace Enterprise.Tests.P136
{
    public class FileSystemAccessTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "p136", "Project");

        private static BeginAccessArgs ArgsFor(string path, params string[] excluded)
        {
            var info = new FileSystem().DirectoryInfo.New(path);
            return new BeginAccessArgs((FileSystemInfoBase)info, AccessMode.ReadWrite)
            {
                ExcludedChildren = excluded.Length == 0 ? null : new HashSet<string>(excluded)
            };
        }

        [Fact]
        public void ExcludedFolderExcludesItselfAndWhatItHolds()
        {
            var bin = Path.Combine(Root, "bin");
            var args = ArgsFor(Root, bin);

            Assert.True(args.IsExcluded(bin));
            Assert.True(args.IsExcluded(Path.Combine(bin, "Debug", "app.dll")));
            Assert.False(args.IsExcluded(Path.Combine(Root, "Main.xaml")));
            Assert.False(args.IsExcluded(Path.Combine(Root, "binaries", "a.dll")));
        }

        [Fact]
        public void NoExcludedChildrenExcludesNothing()
        {
            Assert.False(ArgsFor(Root).IsExcluded(Path.Combine(Root, "bin")));
        }

        [Theory]
        [InlineData("Main.xaml", "Sequence_1", true)]
        [InlineData("Main.xaml", "", false)]
        [InlineData(null, "Sequence_1", false)]
        public void PauseHasAPositionOnlyWithFileAndInstruction(string file, string instruction, bool expected)
        {
            Assert.Equal(expected, new PauseInfo { FilePath = file, InstructionId = instruction }.HasValidInstruction);
        }
    }
}
