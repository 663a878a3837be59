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
/// Represents a tagger that adds/removes <see cref="HighlightReferencesLightTag"/> tags.
/// </summary>
public class HighlightReferencesTagger : CollectionTagger<IClassificationTag>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HighlightReferencesTagger"/> class.
    /// </summary>
    /// <param name="document">The source document.</param>
    public HighlightReferencesTagger(ICodeDocument document):
        base(nameof(HighlightReferencesTagger), null, document, true)
    { }

    /// <summary>A tagger of the same highlight tags under its own key.</summary>
    protected HighlightReferencesTagger(string key, ICodeDocument document) :
        base(key, null, document, true)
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
        // Null is rejected at once rather than being stored in the collection.
        if (versionRange is null)
            throw new ArgumentNullException(nameof(versionRange));
        // Only the exact string "Light" picks the light tag; every other value, null included,
        // gets the dark tag.
        if (theme == "Light")
        {
            var tag = new HighlightReferencesLightTag();
            Add(new TagVersionRange<IClassificationTag>(versionRange, tag));
        }
        else
        {
            var tag = new HighlightReferencesDarkTag();
            Add(new TagVersionRange<IClassificationTag>(versionRange, tag));
        }
    }
}


/// <summary>
/// Represents a tag that can be used to highlight references.
/// </summary>
public class HighlightReferencesLightTag : IClassificationTag
{
    private const string HighlightReferencesLightClassificationTypeKey = "HighlightReferencesLight";
    
    /// <summary>
    /// Initializes a new instance of the <see cref="HighlightReferencesLightTag"/> class.
    /// </summary>
    public HighlightReferencesLightTag()
    {
        // Every new instance registers the style again under the same classification type. This
        // runs once per highlighted range.
        AmbientHighlightingStyleRegistry.Instance.Register(HighlightReferencesLightClassificationType, 
            new HighlightingStyle(backColor:ThemeAwareColorCache.HighlightReferencesLightColor)
            {
                BorderColor = ThemeAwareColorCache.Black,
                BorderCornerKind = HighlightingStyleBorderCornerKind.Square,
                BorderKind = ActiproSoftware.Windows.Controls.Rendering.LineKind.Solid
            });
    }

    /// <summary>
    /// Serves as a fallback when the registry has no type stored for the key.
    /// </summary>
    private static readonly IClassificationType HighlightReferencesLightClassificationType =
        new ClassificationType(HighlightReferencesLightClassificationTypeKey, "Highlight References Light");
    
    /// <summary>
    /// Gets the classification type of the tag.
    /// </summary>
    /// <value>The classification type of the tag.</value>
    public IClassificationType ClassificationType
    {
        get
        {
            // A type already registered under the key is preferred, so all tags share one
            // registered classification type.
            return AmbientHighlightingStyleRegistry.Instance.GetClassificationType(HighlightReferencesLightClassificationTypeKey) ??
                   HighlightReferencesLightClassificationType;
        }
    }
}

/// <summary>
/// Represents a tag that can be used to highlight dark references.
/// </summary>
public class HighlightReferencesDarkTag : IClassificationTag
{
    private const string HighlightReferencesDarkClassificationTypeKey = "HighlightReferencesDark";

    /// <summary>
    /// Initializes a new instance of the <see cref="HighlightReferencesDarkTag"/> class.
    /// </summary>
    public HighlightReferencesDarkTag()
    {
        // The border is white here, where the light tag uses black, to contrast with the dark
        // background.
        AmbientHighlightingStyleRegistry.Instance.Register(_highlightReferencesDarkClassificationType, 
            new HighlightingStyle(backColor:ThemeAwareColorCache.HighlightReferencesDarkColor)
            {
                BorderColor = ThemeAwareColorCache.White,
                BorderCornerKind = HighlightingStyleBorderCornerKind.Square,
                BorderKind = ActiproSoftware.Windows.Controls.Rendering.LineKind.Solid
            });
    }

    private static readonly IClassificationType _highlightReferencesDarkClassificationType =
        new ClassificationType(HighlightReferencesDarkClassificationTypeKey, "Highlight References Dark");

    /// <summary>
    /// Gets the classification type of the tag.
    /// </summary>
    /// <value>The classification type of the tag.</value>
    public IClassificationType ClassificationType
    {
        get
        {
            return AmbientHighlightingStyleRegistry.Instance.GetClassificationType(HighlightReferencesDarkClassificationTypeKey) ??
                   _highlightReferencesDarkClassificationType;
        }
    }
}
