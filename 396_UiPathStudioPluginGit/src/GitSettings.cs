/*
 * Holds the last clone target, a parent folder and a repository URI, with value equality: two
 * settings compare equal when both strings match exactly.
 */
using System.Collections.Generic;
using System.Windows;
using UiPath.Studio.Plugin.Git.ViewModels;

namespace UiPath.Studio.Plugin.Git
{
    public class GitSettings
    {
        public string LastCheckOutDirectoryParent { get; set; }
        public string LastCheckOutUri { get; set; }

        public override bool Equals(object obj)
        {
            var b = obj as GitSettings;

            return b != null && LastCheckOutDirectoryParent == b.LastCheckOutDirectoryParent && LastCheckOutUri == b.LastCheckOutUri;
        }

        public override int GetHashCode()
        {
            // Combines both string hashes with a seed and a multiplier, so objects that Equals
            // treats as equal hash alike; a null string contributes zero.
            return (unchecked(867000290 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(LastCheckOutDirectoryParent)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(LastCheckOutUri);
        }
    }
}
