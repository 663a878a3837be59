/*
 * Draws a clickable gray link inline in the code editor for each code-generation tag; clicking it
 * asks the editor language's ICodeGenerationService to generate code from the tag candidate's
 * prompt at its insertion line and offset. The base manager calls AddAdornment for each tagged
 * range on a visible line. Each link goes on a layer of its own, ordered after the highlight
 * layer, and is keyed by the tag key. Closing the manager clears that layer before the base
 * cleanup runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Tagging;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments;

public class CodeGenerationAdornmentManager : IntraLineAdornmentManagerBase<IEditorView, CodeGenerationTag>
{
    /// <summary>
    /// One layer definition is shared by every instance of this manager.
    /// </summary>
    private static AdornmentLayerDefinition layerDefinition = new AdornmentLayerDefinition("CodeGeneration", new ActiproSoftware.Text.Utility.Ordering(AdornmentLayerDefinitions.Highlight.Key, ActiproSoftware.Text.Utility.OrderPlacement.After));
    private readonly IEditorView _view;

    public CodeGenerationAdornmentManager(IEditorView view)
        : base(view, layerDefinition)
    {
        _view = view;
    }

    /// <inheritdoc />
    protected override void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<CodeGenerationTag> tagRange)
    {
        var candidate = tagRange.Tag.Candidate;
        var text = candidate.AdornmentText;

        ActiproSoftware.Text.ISyntaxLanguage syntaxLanguage = null;
        double fontSize = 0;

        // The language and font size are read through the current thread's dispatcher before the
        // link is built. The font is 3 units smaller than the editor's, so a 13-unit editor font
        // gives 10-unit link text.
        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
        {
            syntaxLanguage = ((ITextView)_view).SyntaxEditor.Document.Language;
            fontSize = ((ITextView)_view).SyntaxEditor.FontSize - 3;
        });

        var link = new Hyperlink
        {
            Focusable = false,
            Foreground = Brushes.Gray
        };
        link.Inlines.Add(text);
        // The candidate and language are captured here, so a later click generates code with the
        // values present when the adornment was made.
        link.Click += async (e, s) =>
        {
            await syntaxLanguage.GetService<ICodeGenerationService>().GenerateCode(new CodeGenerationOptions { PromptText = candidate.GenerationPrompt, Line = candidate.InsertionLine, Offset = candidate.InsertionOffset, FilePath = candidate.SnapshotRange.Snapshot.Document.FileName, Source = candidate.RequestSource });
        };
        var textBlock = new TextBlock
        {
            Foreground = Brushes.Gray,
            FontFamily = new FontFamily("Segoe UI"),
            FontSize = fontSize,
        };
        textBlock.Inlines.Add(link);
        // Measuring with unbounded size fills in DesiredSize, which the vertical placement below
        // needs.
        textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        // Get line text bounds
        TextBounds textBounds = viewLine.GetCharacterBounds(tagRange.SnapshotRange.StartOffset);
        // The block is aligned with the tag's first character and centred in the line's top
        // margin, above the text. With Top 100, TopMargin 20 and a block 14 high, y is 100 - 20 +
        // (20 - 14) / 2 = 83.
        Point adornmentLocation = new(textBounds.Left, textBounds.Top - viewLine.TopMargin + (viewLine.TopMargin - textBlock.DesiredSize.Height) / 2);
        // Passing the tag key ties this adornment to its tag on the layer.
        AdornmentLayer.AddAdornment(AdornmentChangeReason.Other, textBlock, adornmentLocation, tagRange.Tag.Key);
    }

    /// <inheritdoc />
    protected override void OnClosed()
    {
        // Adornments are removed before the base shutdown so that none stay on the layer after the
        // manager closes.
        AdornmentLayer.RemoveAllAdornments(AdornmentChangeReason.ManagerClosed);
        base.OnClosed();
    }
}
