/*
 * Moq-based mock of the file system abstraction, with companion mocks for its directory, file,
 * path, stream and info-factory parts, plus helpers that build directory and file info mocks. The
 * non-generic class fixes the mocked type to IFileSystem, while the generic one lets subclasses
 * mock a derived interface.
 */
using System.IO;
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using Moq;

namespace UiPath.Studio.Tests.Common
{
    public class FileSystemMock : FileSystemMock<IFileSystem>
    {
    }

    public abstract class FileSystemMock<T> : Mock<T> where T : class, IFileSystem
    {
        /// <summary>
        /// Makes DirectoryMock.GetParent return a mock whose FullName is parent, but only for the
        /// exact path string given.
        /// </summary>
        public Mock<DirectoryInfoBase> SetupParent(string path, string parent)
        {
            var parentMock = new Mock<DirectoryInfoBase>();
            parentMock.SetupGet(s => s.FullName).Returns(parent);

            DirectoryMock.Setup(s => s.GetParent(path)).Returns(parentMock.Object);

            return parentMock;
        }

        public Mock<IDirectoryInfoFactory> DirectInfoFactoryMock { get; } = new();

        public Mock<DirectoryBase> DirectoryMock { get; } = new();
        public Mock<IFileInfoFactory> FileInfoFactoryMock { get; } = new();
        public Mock<FileBase> FileMock { get; } = new();
        public Mock<PathBase> PathMock { get; } = new();
        public Mock<IFileStreamFactory> FileStreamMock { get; } = new();

        /// <summary>
        /// FullName and Exists return fixed values. With setupFromDirectoryName,
        /// DirectInfoFactoryMock.New(directory) also returns this mock.
        /// </summary>
        public Mock<DirectoryInfoBase> CreateDirectoryInfo(string directory,
            bool setupFromDirectoryName = false, bool exists = false)
        {
            var mock = new Mock<DirectoryInfoBase>();
            mock.Setup(i => i.FullName).Returns(directory);
            mock.Setup(i => i.Exists).Returns(exists);

            if (setupFromDirectoryName)
            {
                DirectInfoFactoryMock.Setup(s => s.New(directory)).Returns(mock.Object);
            }

            return mock;
        }

        public Mock<FileInfoBase> CreateFileInfo(string file, bool isReadOnly = false)
        {
            var info = new Mock<FileInfoBase>();
            info.Setup(i => i.FullName)
                .Returns(file);

            // SetupProperty makes Attributes store assigned values, so tests can change them
            // later.
            info.SetupProperty(p => p.Attributes);

            if (isReadOnly)
            {
                // IsReadOnly is computed from Attributes on each read, so clearing the ReadOnly
                // flag afterwards turns it false. Without isReadOnly, IsReadOnly keeps the loose
                // mock's default of false.
                info.Setup(r => r.IsReadOnly).Returns(() =>
                    (info.Object.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);

                info.Object.Attributes = FileAttributes.ReadOnly;
            }

            return info;
        }

        DirectoryInfoBase GetDirectoryInfo(string name)
            => CreateDirectoryInfo(name).Object;

        FileInfoBase GetFileInfo(string name)
            => CreateFileInfo(name).Object;
    }
}
