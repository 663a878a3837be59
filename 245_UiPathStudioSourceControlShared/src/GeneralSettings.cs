/*
 * Holds the general source control settings: one flag for showing unversioned files, which
 * defaults to true and supports value comparison and copying.
 */
using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Shared
{
    public class GeneralSettings : IEquatable<GeneralSettings>, ICopyFrom<GeneralSettings>
    {
        public void CopyFrom(GeneralSettings other)
        {
            // Copying from null leaves the settings unchanged, while Equals with null returns
            // false.
            if (other == null) { return; }
            ShowUnversionedFiles = other.ShowUnversionedFiles;
        }

        public bool Equals(GeneralSettings other)
        {
            if (other == null) { return false; }
            return other.ShowUnversionedFiles == ShowUnversionedFiles;
        }

        public bool ShowUnversionedFiles { get; set; } = true;
    }
}
