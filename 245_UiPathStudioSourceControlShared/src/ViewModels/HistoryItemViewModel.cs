/*
 * Wraps one HistoryItem for the history grid, exposing its fields read-only along with a localized
 * date and a shortened revision. Its Changes slot lets the dialog cache a fetched diff on the
 * entry when the model carries none.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Models;

using UiPath.Studio.Shared;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class HistoryItemViewModel
    {
        private IReadOnlyCollection<IChange> _changes;

        public HistoryItemViewModel(HistoryItem model)
        {
            Model = model;
        }

        public HistoryItem Model { get; }

        public IReadOnlyCollection<IChange> Changes
        {
            // The model's own changes take priority; a value set here is returned only while
            // Model.Changes is null.
            get => Model.Changes ?? _changes;
            set => _changes = value;
        }

        public string Author => Model.Author;

        public string CommitMessage => Model.CommitMessage;

        public string ShortMessage => Model.ShortMessage;

        public DateTime? Date => Model.Date;

        public string DisplayDate => Date?.ToLocalizedString();

        public string ShortRevision => GetShortRevision();

        private string GetShortRevision()
        {
            const int maximumRevisionLength = 8;

            // Keeps at most 8 characters: a 10-character value yields its first 8, a 5-character
            // value is returned whole, and a null revision or value gives null.
            return Model.Revision?.Value?.Substring(0, System.Math.Min(Model.Revision.Value.Length, maximumRevisionLength));
        }
    }
}
