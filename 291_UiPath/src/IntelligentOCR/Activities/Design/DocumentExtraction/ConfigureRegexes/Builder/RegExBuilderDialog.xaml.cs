/*
 * Runs a WPF dialog that builds a regular expression from an ordered list of parts, each made of
 * an operation and a quantifier, and highlights that expression's matches in a sample rich text
 * box as the user works. The constructor loads the operation and quantifier catalogues. It then
 * either adopts a saved parts model that reproduces the incoming pattern or falls back to a single
 * raw part holding that pattern. Each edit handler changes Parts, keeps every part's Index equal
 * to its position, raises a FullExpression change and re-runs HighlightFoundMatches; typed text
 * goes through a one-shot timer first. Save copies FullExpression into Pattern only when the
 * builder was touched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.Templates;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels;
using Clipboard = System.Windows.Clipboard;
using Button = System.Windows.Controls.Button;
using Control = System.Windows.Controls.Control;
using ListBox = System.Windows.Controls.ListBox;
using RichTextBox = System.Windows.Controls.RichTextBox;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using SelectionChangedEventHandler = System.Windows.Controls.SelectionChangedEventHandler;
using TextChangedEventArgs = System.Windows.Controls.TextChangedEventArgs;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder
{
    /// <summary>
    /// Interaction logic for RegExBuilderDialog.xaml
    /// </summary>
#pragma warning disable CA1001 // Types that own disposable fields should be disposable

    internal partial class RegExBuilderDialog : INotifyPropertyChanged
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
    {
        private RegexOptions _options;
        /// <summary>
        /// True while HighlightFoundMatches is reformatting the sample text, so
        /// RtbViewer_TextChanged does not start another highlight pass from those changes.
        /// </summary>
        private bool _isHighliting;
        /// <summary>
        /// One-shot 200 ms timer that delays recomputing after typing; it is stopped and closed
        /// when the dialog closes.
        /// </summary>
        private readonly Timer _textboxTimer;
        /// <summary>
        /// Holds the incoming pattern from initialization and is replaced by FullExpression on save
        /// only if the builder was modified.
        /// </summary>
        public string Pattern { get; private set; }

        /// <summary>
        /// Recomputed on every read from the whole rich text document, so HighlightFoundMatches
        /// reads the current sample text twice per pass.
        /// </summary>
        private string _inputText => new TextRange(rtbViewer.Document.ContentStart, rtbViewer.Document.ContentEnd).Text;

        #region Properties

        public RegexOptions Options
        {
            get => _options;
            set
            {
                // Every assignment, even one with the same value, notifies both Options and
                // FullExpression and re-highlights, because the ExplicitCapture flag changes how
                // FullExpression is built.
                _options = value;

                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(FullExpression));

                HighlightFoundMatches();
            }
        }

        /// <summary>
        /// Set by every handler that changes a part, an option or the capture setting;
        /// SaveButton_Click uses it to decide whether Pattern is overwritten.
        /// </summary>
        public bool IsBuilderTabModified { get; set; }

        /// <summary>
        /// Can be replaced wholesale by a saved model during initialization, which is why a Parts
        /// change is raised afterwards.
        /// </summary>
        public ObservableCollection<RegExPart> Parts { get; set; } = new ObservableCollection<RegExPart>();

        /// <summary>
        /// Filled from the embedded templates XML before PartsInfo, because several PartsInfo
        /// entries read their pattern from it.
        /// </summary>
        public List<RegExTemplate> Templates { get; set; } = new List<RegExTemplate>();
        public ObservableCollection<RegExPartInfo> PartsInfo { get; set; } = new ObservableCollection<RegExPartInfo>();

        public ObservableCollection<RegExQuantifier> QuantifiersCollection { get; set; } =
            new ObservableCollection<RegExQuantifier>();

        public string FullExpression
        {
            // Rebuilt from Parts on every read rather than cached; the setter ignores its value
            // and only raises the change notification that makes bindings read this getter again.
            get => RegExUtils.UpdateFullExpression(Parts, Options.HasFlag(RegexOptions.ExplicitCapture));
            set => NotifyPropertyChanged();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Positions of full matches and of group captures from the last highlight pass; each pass
        /// replaces both lists.
        /// </summary>
        private List<RegExMatchPosition> _foundMatchPositions { get; set; } = new List<RegExMatchPosition>();
        private List<RegExMatchPosition> _groupCapturesPositions { get; set; } = new List<RegExMatchPosition>();

        /// <summary>
        /// Readonly but cleared at the end of the constructor, so checkbox events raised while the
        /// dialog is being set up do not mark the builder as modified.
        /// </summary>
        private readonly bool _isInitializing = true;

        internal RegExBuilderDialog(string currentPattern, RegexOptions? options, bool wasPatternModified, RegexPartsModel model)
        {
            // Must run before anything reads rtbViewer, since the Options setter and
            // HighlightFoundMatches both use it.
            InitializeComponent();
            _textboxTimer = new Timer {Interval = 200, AutoReset = false};
            _textboxTimer.Elapsed += TextboxTimer_Elapsed;

            // Builds the templates and the operation catalogue before the parts are initialized.
            BuildPartsInfoList();
            BuildQuantifiersList();

            // The model's parts are copied into a new collection, although the RegExPart objects
            // inside it are the same instances as in the model.
            InitializeRegExBuilderParts(wasPatternModified, options, currentPattern ?? string.Empty,
                model != null ? new ObservableCollection<RegExPart>(model.Parts) : default);
            // The raw-pattern fallback never highlights on its own, so one final notification and
            // highlight pass runs here whatever branch was taken.
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            _isInitializing = false;
        }

        private void BuildTemplatesList()
        {
            RegExTemplateCollection templateCollection;
            // The resource name is built from this class's namespace, but the stream is read from
            // the assembly that defines RegExTemplate.
            using (var stream = typeof(RegExTemplate).Assembly.GetManifestResourceStream(GetType().Namespace + ".Templates.Templates.xml"))
            {
                var InputReader = new XmlSerializer(typeof(RegExTemplateCollection));
                templateCollection = (RegExTemplateCollection) InputReader.Deserialize(stream);
            }

            int index = 0; 
            foreach (RegExTemplate template in templateCollection.TemplateCollection)
            {
                // Each template is copied with a sequential index in file order and with its name
                // resolved through the localized resource key.
                Templates.Add(new RegExTemplate
                {
                    TemplateIndex = index,
                    TemplateNameResourceKey = template.TemplateNameResourceKey,
                    TemplateName = RegExUtils.GetLocalizedResourceString(template.TemplateNameResourceKey),
                    TemplateRegEx = template.TemplateRegEx
                });
                index += 1;
            }
        }

        private void BuildPartsInfoList()
        {
            BuildTemplatesList();
            PartsInfo.Add(new RegExPartInfo("LIT", "abc") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("DIG", @"\d") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("ONEOF", "abc") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("NONEOF", "abc") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("ANYTHING", ".") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("ANYWCHAR", @"\w") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("WHITESP", @"\s") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("ST", "^") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("END", "$") { IsSelectable = true });
            // ASEP and TSEP carry no pattern text and are marked not selectable, unlike every
            // other entry.
            PartsInfo.Add(new RegExPartInfo("ASEP", "") { IsSelectable = false });
            PartsInfo.Add(new RegExPartInfo("ADV", "") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("TSEP", "") { IsSelectable = false });
            // These four entries take their pattern from Templates by name key, so
            // BuildTemplatesList has to run first.
            PartsInfo.Add(new RegExPartInfo("EMAIL", RegExUtils.GetTemplateRegEx(Templates, "EmailTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("URL", RegExUtils.GetTemplateRegEx(Templates, "URLTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("USDATE", RegExUtils.GetTemplateRegEx(Templates, "USDateTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("USPHONE", RegExUtils.GetTemplateRegEx(Templates, "USPhoneTemplateName")) { IsSelectable = true });
        }

        private void BuildQuantifiersList()
        {
            QuantifiersCollection.Add(new RegExQuantifier("EXT"));
            QuantifiersCollection.Add(new RegExQuantifier("ANY"));
            QuantifiersCollection.Add(new RegExQuantifier("OOM"));
            QuantifiersCollection.Add(new RegExQuantifier("ZOO"));
            QuantifiersCollection.Add(new RegExQuantifier("BXYT"));
        }

        private void InitializeEmptyBuilderTab()
        {
            // Assigning the field back to the property triggers the setter's notifications and
            // highlight pass.
            Options = _options;
            // An empty builder starts with one literal part at index 0, with value "abc" and
            // quantifier EXT whose first value is 1.
            Parts.Add(new RegExPart("LIT", "EXT", 0) { OperationValue = "abc", QuantifierFirstValue = "1" });
            NotifyPropertyChanged(nameof(Parts));
        }

        private void InitializeRegExBuilderParts(bool wasPatternModified, RegexOptions? options, string currentPattern, ObservableCollection<RegExPart> model)
        {
            if (options != null)
            {
                // SetRegexOptionsCheckboxesBuilderTab goes through the Options setter, which
                // already notifies; when options is null, Options keeps its default.
                SetRegexOptionsCheckboxesBuilderTab((RegexOptions) options);
                NotifyPropertyChanged(nameof(Options));
            }

            Pattern = currentPattern;

            // The saved model is used only when the pattern was not edited elsewhere and the model
            // rebuilds to the same text. For example, pattern "abc" with no model fails
            // IsModelValid, because only an empty pattern is valid without a model.
            if (!wasPatternModified && IsModelValid(currentPattern, model, options ?? RegexOptions.None))
            {
                if (model != null)
                {
                    Parts = model;
                    NotifyPropertyChanged(nameof(Parts));
                }
                else
                {
                    InitializeEmptyBuilderTab();
                }
            }
            else
            {
                // Fallback: the whole incoming pattern becomes one ADV part, so nothing in it is
                // lost even when it cannot be split into builder parts.
                Parts.Add(new RegExPart("ADV", "EXT", 0)
                    { OperationValue = currentPattern, QuantifierFirstValue = "1" });
                NotifyPropertyChanged(nameof(Parts));
            }
        }

        private void TextboxTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the UI and binding
            // work is marshalled onto the dispatcher.
            Dispatcher.Invoke(() =>
            {
                NotifyPropertyChanged(nameof(FullExpression));
                HighlightFoundMatches();

                IsBuilderTabModified = true;
            });
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey, so F1
            // is found either way.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.F1)
            {
                Process.Start(new ProcessStartInfo("https://docs.regexhelp.example/docs/regex-builder-wizard"));
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            // Unhooking the handler and closing the timer keeps a pending tick from running its
            // dispatcher work after the window has closed.
            _textboxTimer.Elapsed -= TextboxTimer_Elapsed;
            _textboxTimer.Close();
            Close();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            _textboxTimer.Elapsed -= TextboxTimer_Elapsed;
            _textboxTimer.Close();

            // If the builder was never touched, the original pattern text is returned exactly as
            // given, even where FullExpression would produce different text.
            if (IsBuilderTabModified)
            {
                Pattern = FullExpression;
            }

            Close();
        }

        private void AddExpressionClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds its part's index, and the new part goes directly after it.
            // For example, with parts 0, 1 and 2, clicking part 1 inserts at 2, and the old part 2
            // is renumbered to 3.
            var newIndex = GetCurrentItemIndex(sender) + 1;

            var newExpressionPart = new RegExPart("LIT", "EXT", newIndex) { OperationValue = "abc", QuantifierFirstValue = "1" };
            Parts.Insert(newIndex, newExpressionPart);

            // Renumbering starts after the new part because that part was already created with
            // newIndex.
            UpdateExpressionIndex(newIndex + 1);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();

            IsBuilderTabModified = true;
        }


        private void RemoveExpressionClick(object sender, RoutedEventArgs e)
        {
            // At least one part always remains, so removing the last one is ignored.
            if (Parts.Count == 1)
            {
                return;
            }

            var itemIndex = GetCurrentItemIndex(sender);
            Parts.RemoveAt(itemIndex);

            // Parts after the removed one shift down a position; renumbering from itemIndex
            // restores Index equal to position.
            UpdateExpressionIndex(itemIndex);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();

            IsBuilderTabModified = true;
        }

        private void Operations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box's Tag holds the part it edits.
            var selectedExpression = ((ComboBox) sender).Tag as RegExPart;
            // A selection that only clears the combo box leaves the part as it is.
            if (e.AddedItems.Count == 0) return;
            var sel = e.AddedItems[0] as RegExPartInfo;

            // The value and display name are reset to the catalogue defaults only when the
            // operation actually changes, so choosing the same operation keeps what the user
            // typed. The builder is still marked modified in either case.
            if (selectedExpression.OperationID != sel.OperationID)
            {
                selectedExpression.OperationValue = PartsInfo.First(o => o.OperationID == sel.OperationID).OperationText;
                selectedExpression.OperationName = PartsInfo.First(o => o.OperationID == sel.OperationID).OperationDisplayName;
                selectedExpression.OperationID = sel.OperationID;
            }

            IsBuilderTabModified = true;

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
        }

        private void Quantifiers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedOption = ((ComboBox) sender).Tag as RegExPart;
            if (e.AddedItems.Count == 0) return;
            var sel = e.AddedItems[0] as RegExQuantifier;
            // The default first and second values and the name are copied from the catalogue
            // entry. Unlike operations, the modified flag is set here only on a real change.
            if (selectedOption.QuantifierID != sel.QuantifierID)
            {
                selectedOption.QuantifierFirstValue = QuantifiersCollection.First(q => q.QuantifierID == sel.QuantifierID).QuantifierFirstValue;
                selectedOption.QuantifierSecondValue = QuantifiersCollection.First(q => q.QuantifierID == sel.QuantifierID).QuantifierSecondValue;
                selectedOption.QuantifierName = QuantifiersCollection.First(q => q.QuantifierID == sel.QuantifierID).QuantifierName;
                selectedOption.QuantifierID = sel.QuantifierID;
                IsBuilderTabModified = true;
            }

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // A result of -1 means the clicked part is already at the top.
            var itemIndex = GetCurrentItemIndex(sender) - 1;

            if (itemIndex == -1)
            {
                return;
            }

            // Moving the clicked part from itemIndex + 1 to itemIndex swaps it with the part
            // above. For example, clicking part 2 swaps parts 1 and 2, and renumbering starts at
            // 1.
            Parts.Move(itemIndex + 1, itemIndex);
            UpdateExpressionIndex(itemIndex);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();

            IsBuilderTabModified = true;
        }


        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            var itemIndex = GetCurrentItemIndex(sender) + 1;

            // A result equal to Count means the clicked part is already last.
            if (itemIndex == Parts.Count)
            {
                return;
            }

            Parts.Move(itemIndex - 1, itemIndex);
            UpdateExpressionIndex(itemIndex - 1);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();

            IsBuilderTabModified = true;
        }

        private void RtbViewer_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Formatting applied during a highlight pass also edits the document, and without this
            // check that pass would start another.
            if (!_isHighliting)
            {
                HighlightFoundMatches();
            }
        }

        private void ExpressionText_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Stopping before starting restarts the 200 ms countdown, so the recompute happens
            // once, 200 ms after the last update.
            _textboxTimer?.Stop();
            _textboxTimer?.Start();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!_isInitializing)
            {
                NotifyPropertyChanged(nameof(Options));
                HighlightFoundMatches();

                IsBuilderTabModified = true;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!_isInitializing)
            {
                NotifyPropertyChanged(nameof(Options));
                HighlightFoundMatches();

                IsBuilderTabModified = true;
            }
        }

        private void Quantifier_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var reg = new Regex("[^0-9]+");
            // Any input containing a non-digit is marked handled and never reaches the text box.
            // For example, "12" passes and "1a" is blocked.
            e.Handled = reg.IsMatch(e.Text);
        }

        private void CaptureCheckbox_Changed(object sender, RoutedEventArgs e)
        {
            // The capture setting changes the text FullExpression builds, so the expression and
            // the highlights are refreshed.
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();

            IsBuilderTabModified = true;
        }
        #region Private methods

        private void SetRegexOptionsCheckboxesBuilderTab(RegexOptions options)
        {
            Options = options;
        }
        
        private void UpdateExpressionIndex(int index)
        {
            // Restores the rule that each part's Index equals its position from index onward;
            // IsModelValid rejects models that break it.
            for (var i = index; i < Parts.Count; i++)
            {
                Parts.ElementAt(i).Index = i;
            }
        }
        
        private int GetCurrentItemIndex(object sender)
        {
           
            if (!(sender is Button senderButton))
            {
                //invalid for null and not Button type
                return -1;
            }


            // Expects Tag to hold a boxed int index.
            return (int)senderButton.Tag;
        }

        private void HighlightFoundMatches()
        {
            _isHighliting = true;
            // Both position lists are computed from the same text, expression and options, so the
            // highlights stay consistent with each other.
            _foundMatchPositions = RegExUtils.GetFullMatchPositions(_inputText, FullExpression, Options);
            _groupCapturesPositions = RegExUtils.GetGroupCapturesPositions(_inputText, FullExpression, Options);

            var range = new TextRange(rtbViewer.Document.ContentStart, rtbViewer.Document.ContentEnd);
            // Clears every earlier highlight, and the expression box's border is reset to match
            // the viewer's before it is checked again.
            range.ClearAllProperties();
            FullExpressionTB.BorderThickness = rtbViewer.BorderThickness;
            FullExpressionTB.BorderBrush = rtbViewer.BorderBrush;

            var selectedRangesFullMatches = new List<TextRange>();
            var selectedRangesGroupCaptures = new List<TextRange>();
            // A first position whose Start is -1 turns the expression box's border red.
            if (_foundMatchPositions?.FirstOrDefault()?.Start == -1)
            {
                FullExpressionTB.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 5, 0));
            }
            selectedRangesFullMatches = RegExUtils.BuildSelectedRanges(range, _foundMatchPositions);
            selectedRangesGroupCaptures = RegExUtils.BuildSelectedRanges(range, _groupCapturesPositions);

            foreach (var selectedRange in selectedRangesFullMatches)
            {
                // Brushes come from resources when present, with fixed colours used otherwise.
                selectedRange.ApplyPropertyValue(TextElement.BackgroundProperty,
                    TryFindResource("FullMatchHighlight") as SolidColorBrush ??
                    new SolidColorBrush(Colors.DarkGray));
                selectedRange.ApplyPropertyValue(TextElement.ForegroundProperty,
                    TryFindResource("FullMatchForeground") as SolidColorBrush ?? new SolidColorBrush(Colors.Black));
            }

            // Group captures are painted after full matches, so where the two overlap the group
            // colours show.
            foreach (var selectedRange in selectedRangesGroupCaptures)
            {
                selectedRange.ApplyPropertyValue(TextElement.BackgroundProperty,
                    TryFindResource("GroupHighlight") as SolidColorBrush ?? new SolidColorBrush(Colors.Yellow));
                selectedRange.ApplyPropertyValue(TextElement.ForegroundProperty,
                    TryFindResource("GroupForeground") as SolidColorBrush ?? new SolidColorBrush(Colors.Black));
            }

            _isHighliting = false;
        }

        /// <summary>
        /// Runs whenever paste availability is queried. It writes the clipboard text back as plain
        /// text only, so other formats are dropped before the paste, and it always allows pasting.
        /// </summary>
        private void CommandBinding_Paste_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Sanitize pasted text
            string paste = Clipboard.GetData(DataFormats.Text) as string;
            if (!string.IsNullOrEmpty(paste))
            {
                Clipboard.SetData(DataFormats.Text, paste);
            }

            e.Handled = true;
            e.CanExecute = true;
        }
        
        private static bool IsModelValid(string currentPattern, ObservableCollection<RegExPart> model, RegexOptions options)
        {
            try
            {
                // A missing model is valid only when there is no pattern to reproduce.
                if (model == null)
                {
                    return string.IsNullOrEmpty(currentPattern);
                }

                // Duplicate indices are rejected. With all indices distinct, the range check below
                // forces them to be exactly 0 to Count - 1. For example, three parts with indices
                // 0, 1 and 3 fail.
                if (model.GroupBy(m => m.Index).Any(g => g.Count() > 1))
                    return false;

                if (model.Any(m => m.Index < 0 || m.Index >= model.Count))
                {
                    return false;
                }

                var fullExpression = RegExUtils.UpdateFullExpression(model, options.HasFlag(RegexOptions.ExplicitCapture));
                // Both strings are unescaped before an ordinal comparison, so escaping differences
                // alone do not reject the model. Regex.Unescape throws on an invalid escape, and
                // that lands in the catch below.
                var normalizedCurrentPattern = Regex.Unescape(currentPattern);
                var normalizedFullExpression = Regex.Unescape(fullExpression);

                return string.Equals(normalizedCurrentPattern, normalizedFullExpression, StringComparison.Ordinal);
            }
            catch
            {
                // Any failure counts as a mismatch, which sends initialization to the single
                // raw-pattern part.
                return false;
            }
        }

        #endregion
    }
}
