using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using System;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Taggers;

/// <summary>
/// Represents a tagger that adds/removes <see cref="FindAndReplaceLightTag"/> tags.
/// </summary>
public class FindAndReplaceTagger : CollectionTagger<IClassificationTag>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FindAndReplaceTagger"/> class.
    /// </summary>
    /// <param name="document">The source document.</param>
    public FindAndReplaceTagger(ICodeDocument document) :
        base(nameof(HighlightReferencesTagger), null, document, true)
    { }

    /// <summary>
    /// Adds a range to be highlighted.
    /// </summary>
    /// <param name="snapshotRange">The <see cref="TextSnapshotRange"/> that represents a range of text to be highlighted.</param>
    public void HighlightRange(TextSnapshotRange snapshotRange, string theme)
    {
        // An empty range adds no tag.
        if (snapshotRange.IsZeroLength)
        {
            return;
        }
        
        // The snapshot range becomes a version range so the highlight follows later text edits.
        var versionRange = snapshotRange.ToVersionRange(TextRangeTrackingModes.Preferred);
        HighlightRange(versionRange, theme);
    }

    /// <summary>
    /// Adds a range to be highlighted.
    /// </summary>
    /// <param name="versionRange">The <see cref="ITextVersionRange"/> that represents a range of text to be highlighted.</param>
    public void HighlightRange(ITextVersionRange versionRange, string theme)
    {
        if (versionRange is null)
            throw new ArgumentNullException(nameof(versionRange));

        // Only the exact string "Light" picks the light tag; every other value, null included,
        // gets the dark tag.
        if (theme == "Light")
        {
            var tag = new FindAndReplaceLightTag();
            Add(new TagVersionRange<IClassificationTag>(versionRange, tag));
        }
        else
        {
            var tag = new FindAndReplaceDarkTag();
            Add(new TagVersionRange<IClassificationTag>(versionRange, tag));
        }
    }
}

/// <summary>
/// Represents a tag that can be used to highlight find and replace matches.
/// </summary>
public class FindAndReplaceLightTag : IClassificationTag
{
    private const string FindAndReplaceLightClassificationTypeKey = "FindAndReplaceLightTag";
    
    /// <summary>
    /// The static constructor registers the style once per type, not once per tag, and runs after
    /// the static field below is set.
    /// </summary>
    static FindAndReplaceLightTag()
    {
        // No border is set, so matches show only a background color.
        AmbientHighlightingStyleRegistry.Instance.Register(FindAndReplaceLightClassificationType, 
            new HighlightingStyle(backColor:ThemeAwareColorCache.FindAndReplaceLightColor));
    }

    private static readonly IClassificationType FindAndReplaceLightClassificationType =
        new ClassificationType(FindAndReplaceLightClassificationTypeKey, "Find And Replace Light Tag");
    
    /// <summary>
    /// Gets the classification type of the tag.
    /// </summary>
    /// <value>The classification type of the tag.</value>
    public IClassificationType ClassificationType
    {
        get
        {
            // A type already registered under the key is preferred; the local instance is the
            // fallback.
            return AmbientHighlightingStyleRegistry.Instance.GetClassificationType(FindAndReplaceLightClassificationTypeKey) ??
                   FindAndReplaceLightClassificationType;
        }
    }
}

/// <summary>
/// Represents a tag that can be used to highlight find and replace matches.
/// </summary>
public class FindAndReplaceDarkTag : IClassificationTag
{
    private const string FindAndReplaceDarkClassificationTypeKey = "FindAndReplaceDarkTag";
    
    /// <summary>
    /// The static constructor registers the style once per type and runs after the static field
    /// below is set.
    /// </summary>
    static FindAndReplaceDarkTag()
    {
        AmbientHighlightingStyleRegistry.Instance.Register(FindAndReplaceDarkClassificationType, 
            new HighlightingStyle(backColor:ThemeAwareColorCache.FindAndReplaceDarkColor));
    }

    private static readonly IClassificationType FindAndReplaceDarkClassificationType =
        new ClassificationType(FindAndReplaceDarkClassificationTypeKey, "Find And Replace Dark Tag");
    
    /// <summary>
    /// Gets the classification type of the tag.
    /// </summary>
    /// <value>The classification type of the tag.</value>
    public IClassificationType ClassificationType
    {
        get
        {
            // A type already registered under the key is preferred; the local instance is the
            // fallback.
            return AmbientHighlightingStyleRegistry.Instance.GetClassificationType(FindAndReplaceDarkClassificationTypeKey) ??
                   FindAndReplaceDarkClassificationType;
        }
    }
}
