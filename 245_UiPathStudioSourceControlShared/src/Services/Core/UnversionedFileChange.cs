/*
 * Represents a file that source control does not track: it holds only its local path and reports a
 * fixed localized description, no original path and Status.None.
 */
using System;

using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;

namespace UiPath.Studio.SourceControl.Shared.Services.Core
{
    public class UnversionedFileChange : IChange
    {
        public UnversionedFileChange(string path)
        {
            // A null path is rejected here, so LocalItemPath is never null.
            LocalItemPath = path ?? throw new ArgumentNullException(nameof(path));
        }


        /// <inheritdoc />
        public string Description => Resources.ChangeUnversioned;

        /// <inheritdoc />
        public string LocalItemPath { get; }
        /// <inheritdoc />
        public string? OriginalItemPath { get; }
        /// <inheritdoc />
        public Status Status => Status.None;
    }
}
