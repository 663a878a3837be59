using System.Collections.Concurrent;

using System.Linq;

namespace UiPath.Studio.CodedWorkflows.Shared.Models.Taggers;

using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using System.Collections.Generic;

/// <summary>
/// Represents a simple implementation that uses the results of a parser to provide syntax error squiggles in the
/// editor.
/// </summary>
internal class SettingsAwareParseErrorTagger : ParseErrorTagger
{
    // We'll keep a concurrent dictionary of all instances alive
    private static readonly ConcurrentDictionary<SettingsAwareParseErrorTagger, byte> Instances = new ConcurrentDictionary<SettingsAwareParseErrorTagger, byte>();
    private static volatile bool _areErrorSquigglesVisible = true;

    public static bool AreErrorSquigglesVisible
    {
        get => _areErrorSquigglesVisible;
        set
        {
            // Setting the same value again returns early, so no editor is asked to refresh.
            if (_areErrorSquigglesVisible == value)
            {
                return;
            }

            _areErrorSquigglesVisible = value;
            foreach (var instance in Instances.Keys)
            {
                // Raises a change over the whole current snapshot so the editor asks for tags
                // again and shows or hides every squiggle. Runs on the thread that sets the
                // property, once per tracked tagger.
                instance.OnTagsChanged(new TagsChangedEventArgs(instance.Document.CurrentSnapshot.SnapshotRange));
            }
        }
    }

    /// <inheritdoc />
    public SettingsAwareParseErrorTagger(ICodeDocument document)
        : base(document)
    {
        // The dictionary is used as a set, and the byte value is ignored. Each tagger stays
        // referenced here until it is closed.
        Instances.TryAdd(this, 0);
    }

    /// <summary>
    /// Gets the tags affecting the specified normalized text snapshot range collection.
    /// </summary>
    /// <param name="snapshotRanges">The <see cref="NormalizedTextSnapshotRangeCollection"/> for which to retrieve tags.</param>
    /// <param name="parameter">A user-defined parameter to pass to the <see cref="ITagger"/>.</param>
    /// <returns>
    /// An <see cref="IEnumerable{T}"/> instance containing the <see cref="TagSnapshotRange{T}"/> instances affecting
    /// the specified normalized text snapshot range collection.
    /// </returns>
    public override IEnumerable<TagSnapshotRange<ISquiggleTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
    {
        // While hidden, no squiggles are returned, but the base tagger still keeps its parse
        // results.
        return _areErrorSquigglesVisible
            ? base.GetTags(snapshotRanges, parameter)
            : Enumerable.Empty<TagSnapshotRange<ISquiggleTag>>();
    }

    /// <summary>
    /// Invoked when the tagger is closed.
    /// </summary>
    protected override void OnClosed()
    {
        // Removing before the base close stops later setting changes from refreshing a closed
        // document. A tagger that is already absent is ignored.
        _ = Instances.TryRemove(this, out _);
        base.OnClosed();
    }
}
