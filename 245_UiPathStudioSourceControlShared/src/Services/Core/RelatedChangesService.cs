/*
 * Builds the set of changes to act on together: changes at or under a path, plus changes tied to
 * them by a rename, plus changes to folders that contain any of them. GetPathRelatedChanges drops
 * null entries and selects by path, then hands both arrays to WithRelatedChanges, which expands
 * the selection using only exact string matches on LocalItemPath and OriginalItemPath.
 */
using System;
using System.Linq;
using UiPath.Project;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Services.Core
{
    public class RelatedChangesService : IRelatedChangesService
    {
        public IChange[] GetPathRelatedChanges(string path, IChange[] changes)
        {
            // Keeps changes at the path itself or anywhere beneath it; null entries in changes are
            // skipped here and in the selection of related changes.
            var nonNullChanges = changes.Where(change => change != null).ToArray();
            var selectedChanges = nonNullChanges
                .Where(change => path.IsPathEqual(change.LocalItemPath) || path.IsPathBaseOf(change.LocalItemPath))
                .ToArray();

            return WithRelatedChanges(nonNullChanges, selectedChanges);
        }

        /// <summary>
        /// Callers other than GetPathRelatedChanges must pass arrays without null entries, because
        /// the paths of every entry in both arrays are read.
        /// </summary>
        public IChange[] WithRelatedChanges(IChange[] changes, IChange[] selectedChanges)
        {
            // For selected changes that record an origin, this finds the change sitting at that
            // original path; for example, selecting b.xaml renamed from a.xaml also pulls in the
            // change at a.xaml.
            var selectedAddedLookup = selectedChanges.Where(c => !string.IsNullOrEmpty(c.OriginalItemPath)).ToLookup(c => c.OriginalItemPath);
            var selectedAddedValues = changes.Where(change => selectedAddedLookup.Contains(change.LocalItemPath));

            // This is the reverse direction: a change whose original path equals a selected
            // change's local path is added, so selecting a.xaml pulls in b.xaml renamed from it.
            var selectedRenamedValues = changes.Where(c => !string.IsNullOrEmpty(c.OriginalItemPath));
            var selectedLookup = selectedChanges.ToLookup(c => c.LocalItemPath);
            var selectedRenamedLhsValues = selectedRenamedValues.Where(change => selectedLookup.Contains(change.OriginalItemPath));

            var relatedFiles = selectedChanges.Union(selectedRenamedLhsValues).Union(selectedAddedValues).ToArray();
            var relatedFilesLookup = relatedFiles.ToLookup(c => c.LocalItemPath);

            // Folder changes not already included are added when their path is a base of any
            // related change, so a change to folder Sub comes along with a selected Sub\x.xaml.
            var nonSelectedDirectoryChanges = changes
                .Where(c => !relatedFilesLookup.Contains(c.LocalItemPath))
                .Where(c => relatedFiles.Any(s =>  c.LocalItemPath.IsPathBaseOf(s.LocalItemPath)));

            return relatedFiles.Union(nonSelectedDirectoryChanges).ToArray();
        }
    }
}
