/*
 * Converts between expression strings holding placeholders and WPF flow content, and back to text.
 * GenerateDocumentFromExpressionWithPlaceholders and GenerateInlineFromExpressionWithPlaceholders
 * pass content to ProcessContentElement. It walks documents, paragraphs and spans down to each Run
 * and, through ExtractPlaceHoldersAsInlines and InlinesFromTokens, replaces runs holding
 * placeholders with plain runs, line breaks and AdvancedVisualToken containers, each tagged with
 * its source token. The reverse path, TextFromPointers, walks a range one parent element at a time
 * and lets AppendTextFromUiElement rebuild the text, re-wrapping visual tokens in placeholders and
 * rendering newlines per ConversionOptions. An optional cursor pointer is carried through the
 * rewrite and relocated into the replacement inlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using UiPath.Studio.App.Desktop.Wrappers;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview
{
    public static class ContentElementHelper
    {
        /// <summary>
        /// Raw expression text that InlinesFromTokens renders as a LineBreak rather than as a
        /// visual token.
        /// </summary>
        private const string NewlineExpression = "Environment.NewLine";

        /// <summary>
        /// Placeholder-wrapped form of that expression, used as the default newline output
        /// (PlaceholderExpression mode) so a line break is written back as a placeholder around
        /// NewlineExpression.
        /// </summary>
        private static readonly string NewlinePlaceholder =
            ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(NewlineExpression);

        private static readonly string NewlineSpace = " ";

        /// <summary>
        /// Rebuilds the text between two pointers, one parent element at a time; options choose
        /// newline and expression output, and a null options object means placeholder newlines.
        /// </summary>
        public static string TextFromPointers(
            this TextPointer start,
            TextPointer end,
            ConversionOptions options = null)
        {
            options = options ?? new ConversionOptions();
            // Stays empty if the mode matches none of the cases below, in which case paragraph
            // starts and line breaks add nothing.
            string newlineRepresentation = string.Empty;

            switch (options.NewlineHandlingMode)
            {
                case NewlineHandlingMode.Newline:
                    newlineRepresentation = Environment.NewLine;
                    break;

                case NewlineHandlingMode.PlaceholderExpression:
                    newlineRepresentation = NewlinePlaceholder;
                    break;

                case NewlineHandlingMode.Space:
                    newlineRepresentation = NewlineSpace;
                    break;
            }

            var stringBuilder = new StringBuilder();
            // Stops at the end pointer or when the document runs out of positions; pos may start
            // in the middle of a run, which AppendTextFromUiElement respects.
            for (var pos = start; pos != null && pos.CompareTo(end) < 0;)
            {
                var currentParent = pos?.Parent;

                AppendTextFromUiElement(
                    currentParent,
                    options,
                    stringBuilder,
                    pos,
                    end,
                    newlineRepresentation);

                // Skips every position that shares the current parent so each element is appended
                // once, e.g. a run's characters are taken in one TextRange rather than one
                // character per pass.
                for (; pos?.Parent == currentParent; pos = pos?.GetNextContextPosition(LogicalDirection.Forward))
                {
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Wraps the whole string in a single run inside one paragraph; without an expression
        /// service the placeholders stay as literal text.
        /// </summary>
        public static FlowDocument GenerateDocumentFromExpressionWithPlaceholders(
            string expressionWithPlaceholders,
            IExpressionService expressionService = null,
            IReadOnlyDictionary<string, Type> variableContext = null)
        {
            var document = new FlowDocument(new Paragraph(new Run(expressionWithPlaceholders)));

            if (expressionService != null)
            {
                ProcessContentElement(document, expressionService, variableContext);
            }

            return document;
        }


        /// <summary>
        /// Returns the same Run object it was given; generated inlines are inserted into that run's
        /// parent collection, and the run itself is removed from there when it held placeholders.
        /// </summary>
        public static Inline GenerateInlineFromExpressionWithPlaceholders(
            Run inline,
            IExpressionService expressionService = null)
        {
            if (expressionService != null)
            {
                ProcessContentElement(inline, expressionService, null);
            }

            return inline;
        }

        /// <summary>
        /// Copy handler that puts the composed text, with real newlines, on the clipboard; the text
        /// is read from the pointers before anything is dispatched.
        /// </summary>
        public static void HandleUserFacingCopyEvent(this DataObjectCopyingEventArgs e,
            TextPointer startPointer,
            TextPointer endPointer)
        {
            var clipboardText = TextFromPointers(startPointer, endPointer, new ConversionOptions
                                                       {
                                                           NewlineHandlingMode = NewlineHandlingMode.Newline
                                                       });

            // Drag-and-drop copies are cancelled and marked handled, so no data is dragged out of
            // the box.
            if (e.IsDragDrop)
            {
                e.CancelCommand();
                e.Handled = true;
                return;
            }

            // The copy itself is not cancelled here; the clipboard write is queued at
            // ApplicationIdle priority and runs after the current event handling completes.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                (Action)(() =>
                {
                    // Dispatched to avoid an exception in the debugger
                    // due to the clipboard no longer being accessible due to using it the OnPreviewDataCopy itself.
                    RetriableClipboard.SetDataObject(clipboardText, true);
                }));
        }

        /// <summary>
        /// Recurses from a document through blocks, paragraphs and spans to each Run and expands
        /// the runs' placeholders; elements of any other type are left alone. Returns the first
        /// non-null pointer that any child returns, in document order, or null.
        /// </summary>
        public static TextPointer ProcessContentElement(
            this ContentElement contentElement,
            IExpressionService expressionService,
            IReadOnlyDictionary<string, Type> variableContext,
            TextPointer cursor = null)
        {
            TextPointer modifiedCursor = null;

            switch (contentElement)
            {
                case Run run:
                    {
                        var updatedCursorPosition =
                            ExtractPlaceHoldersAsInlines(
                                run,
                                expressionService,
                                variableContext,
                                cursor);

                        modifiedCursor = modifiedCursor ?? updatedCursorPosition;
                        break;
                    }

                case Paragraph paragraph:
                    {
                        // Children are copied to an array first because expanding a run inserts
                        // and removes inlines in this same collection, which would break live
                        // enumeration.
                        var allInlines = paragraph.Inlines.ToArray();
                        foreach (var inline in allInlines)
                        {
                            var updatedCursorPosition = ProcessContentElement(inline, expressionService, variableContext, cursor);

                            modifiedCursor = modifiedCursor ?? updatedCursorPosition;
                        }

                        break;
                    }

                case FlowDocument flowDocument:
                    {
                        var allBlocks = flowDocument.Blocks.ToArray();
                        foreach (var block in allBlocks)
                        {
                            var updatedCursorPosition = ProcessContentElement(block, expressionService, variableContext, cursor);

                            modifiedCursor = modifiedCursor ?? updatedCursorPosition;
                        }

                        break;
                    }

                // Checked after Run and Paragraph; a Span's inlines are processed the same way as
                // a paragraph's.
                case Span span:
                    {
                        var allInlines = span.Inlines.ToArray();
                        foreach (var inline in allInlines)
                        {
                            var updatedCursorPosition = ProcessContentElement(inline, expressionService, variableContext, cursor);

                            modifiedCursor = modifiedCursor ?? updatedCursorPosition;
                        }

                        break;
                    }
            }

            return modifiedCursor;
        }

        /// <summary>
        /// Maps a character offset in the replaced run to a pointer in the new inlines: it takes
        /// the first inline whose token ends at or after the offset, or the last one, and places
        /// the cursor inside it if it is a tagged run. With tokens at 0–3, 3–12 and 12–15 and
        /// offset 13, the third run wins and the pointer lands 13 − 12 = 1 character into it; at
        /// offset 5 the visual token is chosen and the cursor goes to its end.
        /// </summary>
        private static TextPointer MoveCursorToCorrespondingInline(
            IEnumerable<Inline> inlines,
            int cursorOffset)
        {
            // A negative offset means the cursor was not inside the run.
            if (cursorOffset < 0)
            {
                return null;
            }

            // LineBreak inlines carry no tag, so they never match; when nothing matches, the last
            // inline receives the cursor.
            var affectedInline = inlines.FirstOrDefault(i => (i.Tag as TextComposerToken)?.EndOffset >= cursorOffset)
                                 ?? inlines.Last();

            if (affectedInline is Run run)
            {
                // If the token is a run, we should set the cursor at the corresponding index within the visual token
                // E.g. 'Now' token is '[ 5 + 5 ]' and the cursor is after the word 'Now ' (at run index 4)
                // then the cursor should be moved within the run, after the '[ ' part of the visual token.
                if (run.Tag is TextComposerToken token)
                {
                    return run.ContentStart.GetPositionAtOffset(cursorOffset - token.StartOffset);
                }
            }

            return affectedInline.ContentEnd;
        }

        /// <summary>
        /// Splits one run's text into plaintext and expression tokens and swaps the run for
        /// generated inlines; returns the relocated cursor, or the original pointer when the run is
        /// unchanged or did not contain it.
        /// </summary>
        private static TextPointer ExtractPlaceHoldersAsInlines(
            Run run,
            IExpressionService expressionService,
            IReadOnlyDictionary<string, Type> variableContext,
            TextPointer currentCursorPosition = null)
        {
            var split = TextComposerExpressionParser.SplitByExpressionPlaceholderValue(run.Text).ToArray();
            if (split.Length == 0)
            {
                return currentCursorPosition;
            }

            // the run has no visual tokens, don't do anything
            if (split.Length == 1 && split[0].Type == TextComposerTokenType.Plaintext)
            {
                return currentCursorPosition;
            }

            // Offset is captured before the run is removed, and only when the cursor's parent is
            // this run; inside a run each offset unit is one character, so a cursor after 'ab' in
            // 'abc' gives 2.
            var cursorOffset = currentCursorPosition?.Parent == run
                ? run.ContentStart.GetOffsetToPosition(currentCursorPosition)
                : -1;

            var previewInlines = InlinesFromTokens(split, expressionService, variableContext).ToArray();

            ReplaceInlineWith(run, previewInlines);

            // Relocation happens after the replacement so the returned pointer refers to the
            // inserted inlines.
            if (cursorOffset >= 0)
            {
                return MoveCursorToCorrespondingInline(previewInlines, cursorOffset);
            }

            return currentCursorPosition;
        }

        /// <summary>
        /// Produces one inline per plaintext or expression token, in token order; tokens of any
        /// other type add nothing.
        /// </summary>
        private static IEnumerable<Inline> InlinesFromTokens(
            IEnumerable<TextComposerToken> tokens,
            IExpressionService expressionService,
            IReadOnlyDictionary<string, Type> variableContext)
        {
            var inlines = new List<Inline>();
            foreach (var textToken in tokens)
            {
                switch (textToken.Type)
                {
                    case TextComposerTokenType.Plaintext:
                        inlines.Add(GetPlaintextInlineFromToken(textToken));
                        break;

                    case TextComposerTokenType.Expression:
                        // We want to pull out simple constant values out of expressions
                        // when rendering to preview textboxes and just display the raw constant value
                        if (SimpleStringFormat.GetKnownConstantValue(textToken.RawString) != null)
                        {
                            inlines.Add(GetPlaintextInlineFromToken(textToken));
                            break;
                        }

                        if (textToken.RawString ==
                            NewlineExpression) // it's kinda really iffy like this, but it's better than doing regex everywhere, especially since it's not even possible to have other newlines there
                        {
                            inlines.Add(new LineBreak());
                        }
                        else if(textToken.RawString != NewlineExpression)
                        {
                            inlines.Add(GetExpressionInlineFromToken(expressionService, textToken, variableContext));
                        }
                        break;
                }
            }

            return inlines;
        }

        /// <summary>
        /// Shows the raw text, or the known constant value for expression tokens that have one; the
        /// token is kept in Tag so cursor mapping can read its offsets.
        /// </summary>
        private static Inline GetPlaintextInlineFromToken(
            TextComposerToken token)
        {
            var value = token.RawString;

            if (token.Type == TextComposerTokenType.Expression)
            {
                var knownConstantValue = SimpleStringFormat.GetKnownConstantValue(value);
                if (knownConstantValue != null)
                {
                    value = knownConstantValue;
                }
            }

            var run = new Run(value)
            {
                BaselineAlignment = BaselineAlignment.Center,
                Tag = token
            };

            return run;
        }

        /// <summary>
        /// Uses the first preview the service returns; with none, the raw expression is shown and
        /// the icon URI is null. Setting DataContext here fires AdvancedVisualToken's
        /// DataContextChanged handler, which fills the TokenViewModel that text conversion later
        /// reads.
        /// </summary>
        private static Inline GetExpressionInlineFromToken(IExpressionService expressionService,
            TextComposerToken token,
            IReadOnlyDictionary<string, Type> variableContext)
        {
            var preview = expressionService
                              .GetPreviewsFor(token.RawString, variableContext)
                              .FirstOrDefault();

            var viewModel = new VisualTokenViewModel
                            {
                                UnderlyingRawText = token.RawString,
                                Text = preview?.Preview ?? token.RawString,
                                IconBrushUri = preview?.IconBrushUri,
                            };

            var inline = new InlineUIContainer(new AdvancedVisualToken
                                               {
                                                   DataContext = viewModel
                                               })
                         {
                             BaselineAlignment = BaselineAlignment.Center,
                             Tag = token
                         };

            return inline;
        }

        /// <summary>
        /// Inserting each replacement just before the original keeps them in their given order,
        /// e.g. A, B, C end up as A B C followed by the original, which is then removed. If the
        /// inline has no sibling collection, the null-conditional calls leave the tree unchanged.
        /// </summary>
        private static void ReplaceInlineWith(Inline toReplace, IEnumerable<Inline> replacements)
        {
            foreach (var replacement in replacements)
            {
                toReplace.SiblingInlines?.InsertBefore(toReplace, replacement);
            }

            toReplace.SiblingInlines?.Remove(toReplace);
        }

        /// <summary>
        /// Appends the text for one parent element found while scanning from pos towards end.
        /// </summary>
        private static void AppendTextFromUiElement(
            DependencyObject currentElement,
            ConversionOptions options,
            StringBuilder buffer,
            TextPointer pos,
            TextPointer end,
            string newlineRepresentation)
        {
            switch (currentElement)
            {
                // Visual tokens are written back inside placeholders, using either the shown
                // preview or the underlying raw expression depending on ExpressionHandlingMode.
                case InlineUIContainer inlineUIContainer when inlineUIContainer.Child is AdvancedVisualToken visualToken:
                    var textToInsert = options.ExpressionHandlingMode == ExpressionHandlingMode.AsPreview
                                           ? visualToken.TokenViewModel.Text
                                           : visualToken.TokenViewModel.UnderlyingRawText;

                    buffer.Append(ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(textToInsert));
                    break;

                case Run run:
                    // Copies from pos rather than the run start, so a range that starts mid-run
                    // keeps only the tail, and it stops at end if the range ends inside the run.
                    TextPointer nextPosition =
                        run.ContentEnd.CompareTo(end) <= 0 ? run.ContentEnd : end;

                    buffer.Append(new TextRange(pos, nextPosition).Text);
                    break;

                // A paragraph adds a newline only when text already exists and pos sits exactly at
                // the paragraph's content start, so the first paragraph never gets a leading
                // newline.
                case Paragraph paragraph when buffer.Length > 0
                                              && pos?.GetOffsetToPosition(paragraph.ContentStart) == 0:
                    buffer.Append(newlineRepresentation);
                    break;

                case LineBreak _:
                    buffer.Append(newlineRepresentation);
                    break;
            }
        }
    }

    /// <summary>
    /// Settings for TextFromPointers; ExpressionHandlingMode keeps the enum's default unless set,
    /// and only AsPreview switches visual tokens to preview text.
    /// </summary>
    public class ConversionOptions
    {
        public ExpressionHandlingMode ExpressionHandlingMode { get; set; }

        public NewlineHandlingMode NewlineHandlingMode { get; set; } = NewlineHandlingMode.PlaceholderExpression;
    }
}
