/*
 * Places a gray, clickable link inside an editor line at the start of each code generation tag.
 * Clicking the link asks the document language's code generation service to generate code from the
 * tag's candidate. The base manager calls AddAdornment for each tag range. Each adornment is
 * stored under its tag's key. Closing the manager clears every adornment from the layer before
 * running the base cleanup.
 */
namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeGeneration.Services;

public
#nullable enable
class CodeGenerationAdornmentManager : ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation.IntraLineAdornmentManagerBase<ActiproSoftware.Windows.Controls.SyntaxEditor.IEditorView, UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeGeneration.Models.CodeGenerationTag>
{
    /// <summary>
    /// One shared layer named "CodeGeneration" is used by every instance, and it is ordered before
    /// the text foreground layer.
    /// </summary>
    private static ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.AdornmentLayerDefinition layerDefinition = new ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.AdornmentLayerDefinition("CodeGeneration", new ActiproSoftware.Text.Utility.Ordering[] { new ActiproSoftware.Text.Utility.Ordering(ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.AdornmentLayerDefinitions.TextForeground.Key, ActiproSoftware.Text.Utility.OrderPlacement.Before) });

    public CodeGenerationAdornmentManager(ActiproSoftware.Windows.Controls.SyntaxEditor.IEditorView view) : base(view, layerDefinition, true) { }

    protected override void AddAdornment(ActiproSoftware.Windows.Controls.SyntaxEditor.ITextViewLine viewLine, ActiproSoftware.Text.Tagging.TagSnapshotRange<UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeGeneration.Models.CodeGenerationTag> tagRange)
    {
        UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeGeneration.Models.CodeGenerationCandidate candidate = tagRange.Tag.Candidate;
        string adornmentText = candidate.AdornmentText;
        double fontSize = 0d;
        ActiproSoftware.Text.ISyntaxLanguage? syntaxLanguage = null;
        // The dispatcher reads the document language and a font size three points below the
        // editor's, so 14 becomes 11.
        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(new System.Action(() =>
        {
            syntaxLanguage = View.SyntaxEditor.Document.Language;
            fontSize = View.SyntaxEditor.FontSize - 3d;
        }));

        System.Windows.Documents.Hyperlink hyperlink = new System.Windows.Documents.Hyperlink { Focusable = false, Foreground = System.Windows.Media.Brushes.Gray };
        hyperlink.Inlines.Add(adornmentText);
        hyperlink.Click += async (sender, e) =>
        {
            // The language is captured when the adornment is built, not when it is clicked. The
            // default token means this click cannot cancel generation.
            await syntaxLanguage!.GetService<UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeGeneration.Interfaces.ICodeGenerationService>().GenerateCode(new UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeGeneration.Models.CodeGenerationOptions
            {
                PromptText = candidate.GenerationPrompt,
                Line = candidate.InsertionLine,
                Offset = candidate.InsertionOffset,
                FilePath = candidate.SnapshotRange.Snapshot.Document.FileName,
                Source = candidate.RequestSource
            }, default(System.Threading.CancellationToken));
        };

        System.Windows.Controls.TextBlock textBlock = new System.Windows.Controls.TextBlock();
        textBlock.Foreground = System.Windows.Media.Brushes.Gray;
        textBlock.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
        textBlock.FontSize = fontSize;
        textBlock.Inlines.Add(hyperlink);
        // Measuring with unbounded space fills in DesiredSize, which the vertical placement below
        // depends on.
        textBlock.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));

        ActiproSoftware.Windows.Controls.SyntaxEditor.TextBounds bounds = viewLine.GetCharacterBounds(tagRange.SnapshotRange.StartOffset);
        // The block is centred inside the line's top margin, above the text. For example, Top 100,
        // TopMargin 20 and height 14 give 100 - 20 + 3 = 83.
        System.Windows.Point location = new System.Windows.Point(bounds.Left, bounds.Top - viewLine.TopMargin + (viewLine.TopMargin - textBlock.DesiredSize.Height) / 2d);
        AdornmentLayer.AddAdornment(ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.AdornmentChangeReason.Other, textBlock, location, tagRange.Tag.Key, null);
    }

    protected override void OnClosed()
    {
        // Adornments are removed with the ManagerClosed reason before the base class finishes
        // closing.
        AdornmentLayer.RemoveAllAdornments(ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.AdornmentChangeReason.ManagerClosed);
        base.OnClosed();
    }
}
