/*
 * Represents one branch row for editing. Its name is checked through IDataErrorInfo, which WPF
 * binding queries per property, and the other fields are plain copies of branch data. Only Name
 * raises change notifications, through SetIfChanged. Error reports the first non-empty message
 * from the error sources.
 */
using System;
using System.ComponentModel;
using System.Linq;
using LibGit2Sharp;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Git.LocalizationResources;

namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public class BranchViewModel : NotifyPropertyChangedImpl, IDataErrorInfo, ICopyFrom<BranchViewModel>
    {
        /// <summary>
        /// Each entry returns one property's message, and Error scans them in order. A newly
        /// validated property needs its indexer lookup added here as well.
        /// </summary>
        private readonly Func<string>[] _errorSources;
        private string _name;

        public BranchViewModel()
        {
            _errorSources = new Func<string>[]
            {
                () => this[nameof(Name)]
            };
        }

        /// <summary>
        /// Yields null when every source returns empty, because FirstOrDefault then finds nothing.
        /// </summary>
        public string Error => _errorSources.Select(f => f()).Where(err => !string.IsNullOrEmpty(err)).FirstOrDefault();

        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(Name))
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        return Resources.EmptyBranchName;
                    }

                    // LibGit2Sharp checks reference naming rules on a full path, so the name gets
                    // a refs/ prefix. For example, "feature/x" is tested as "refs/feature/x",
                    // while a name containing ".." fails.
                    if (!Reference.IsValidName($"refs/{Name}"))
                    {
                        return Resources.InvalidBranchName;
                    }
                }

                // Any other property, or a valid name, reports an empty string, which Error skips.
                return string.Empty;
            }
        }

        public string Author { get; set; }

        public string CanonicalName { get; set; }

        public string CommitMessage { get; set; }

        public DateTime? Date { get; set; }

        public bool IsRemote { get; set; }

        public string Name
        {
            get => _name;
            set => SetIfChanged(value, ref _name);
        }

        /// <summary>
        /// Keeps the name the branch had when loaded, so the current branch is still recognized
        /// after Name is edited.
        /// </summary>
        public string OriginalName { get; set; }

        /// <summary>
        /// Copies every field, OriginalName included. Name goes through its setter and notifies
        /// only if the value differs.
        /// </summary>
        public void CopyFrom(BranchViewModel other)
        {
            Name = other.Name;
            OriginalName = other.OriginalName;
            CanonicalName = other.CanonicalName;
            IsRemote = other.IsRemote;
            CommitMessage = other.CommitMessage;
            Date = other.Date;
            Author = other.Author;
        }
    }
}
