/*
 * Hosts a WPF dialog where a user builds a regular expression from an ordered list of parts, each
 * an operation plus a quantifier, and sees the matches previewed live in a rich text box. The
 * constructor reads the owner activity's pattern, builder-data and options properties through its
 * ModelItem and loads the part kinds, quantifiers and templates. It then fills Parts in one of
 * three ways: a single advanced part holding a changed literal pattern, parts deserialized from
 * JSON, or one default literal part. Each edit handler changes Parts or the checkboxes, raises a
 * change for FullExpression and reruns HighlightFoundMatches, while typing in a part's text box
 * waits for a 700 ms one-shot timer first. On save, Pattern takes the composed expression only if
 * the builder was edited, and Serialize turns Parts back into JSON.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Activities.Expressions;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;
using System.Timers;
using UiPath.Shared.RegexBuilder.ViewModels;
using System.Xml.Serialization;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using Timer = System.Timers.Timer;
using System.Windows.Data;
using UiPath.Activities.System.Properties;
using Application = System.Windows.Application;
using Message = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using RichTextBox = System.Windows.Controls.RichTextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;

namespace UiPath.Shared.RegexBuilder
{
    [ExcludeFromCodeCoverage]
    public partial class RegExBuilderDialog : System.Windows.Window, INotifyPropertyChanged
    {
        private ModelItem _activityModel;
        /// <summary>
        /// _isHighliting is true while HighlightFoundMatches restyles the viewer, so the
        /// TextChanged events that restyling raises don't start another pass; the checkbox handlers
        /// return early whenever _isInitializing is true.
        /// </summary>
        private bool _isHighliting, _isInitializing;
        /// <summary>
        /// One-shot debounce timer: each source update restarts it, so the expression is recomposed
        /// only after 700 ms without further edits.
        /// </summary>
        private Timer _textboxTimer;

        /// <summary>
        /// Reads the viewer's whole document as plain text on every access; this string is what the
        /// regex runs against, and its offsets don't line up with FlowDocument positions.
        /// </summary>
        private string _inputText => new TextRange(rtbViewer.Document.ContentStart, rtbViewer.Document.ContentEnd).Text;

        #region Properties

        /// <summary>
        /// The ordered building blocks of the expression; each part's Index is kept equal to its
        /// position by UpdateExpressionIndex after every insert, remove or move.
        /// </summary>
        public ObservableCollection<RegExPart> Parts { get; set; } = new ObservableCollection<RegExPart>();
        public List<RegExTemplate> Templates { get; set; } = new List<RegExTemplate>();
        /// <summary>
        /// Every operation the part combo boxes offer; Operations_SelectionChanged copies its
        /// default text and display name into a part when the operation changes.
        /// </summary>
        public ObservableCollection<RegExPartInfo> PartsInfo { get; set; } = new ObservableCollection<RegExPartInfo>();
        public ObservableCollection<RegExQuantifier> QuantifiersCollection { get; set; } = new ObservableCollection<RegExQuantifier>();
        /// <summary>
        /// Stays null unless the constructor found a changed literal pattern, or until a save
        /// replaces it with an edited FullExpression.
        /// </summary>
        public string Pattern { get; private set; }
        /// <summary>
        /// Full-match positions from the last highlight pass; group captures equal to one of these
        /// are dropped from _groupCapturesPositions so they aren't painted twice.
        /// </summary>
        private List<RegExMatchPosition> _foundMatchPositions { get; set; } = new List<RegExMatchPosition>();
        private List<RegExMatchPosition> _groupCapturesPositions { get; set; } = new List<RegExMatchPosition>();

        /// <summary>
        /// Recomputed from the IgnoreCase checkbox on every read; the setter only raises a change
        /// notification.
        /// </summary>
        public RegexOptions Options { get => ComposeRegexOptions(); set => NotifyPropertyChanged(); }

        /// <summary>
        /// Set by any edit; SaveButton_Click checks it to decide whether Pattern is replaced by the
        /// composed expression.
        /// </summary>
        public bool IsBuilderTabModified { get; set; } = false;

        public string FullExpression
        {
            // Composed fresh from Parts on every read, with the owner activity's type name passed
            // along (null when there is no model item).
            get
            {
                string ownerActivityName = _activityModel?.ItemType?.Name;
                return RegExUtils.UpdateFullExpression(Parts, ownerActivityName);
            }

            set => NotifyPropertyChanged();
        }

        #endregion

        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion

        #region Constructors
        /// <summary>
        /// The three property names locate values on ownerActivity; a missing property yields null
        /// through the null-conditional chain instead of an exception.
        /// </summary>
        public RegExBuilderDialog(ModelItem ownerActivity, string builderPatternPtyName, string patternPtyName, string modelPtyName, string regexOptionPtyName)
        {
            InitializeComponent();

            _activityModel = ownerActivity;

            bool wasPatternModified = false;
            // AutoReset false makes it fire once per Start, which ExpressionText_SourceUpdated
            // relies on for debouncing.
            _textboxTimer = new Timer { Interval = 700, AutoReset = false };
            _textboxTimer.Elapsed += TextboxTimer_Elapsed;

            // BuildPartsInfoList builds the template list first, because the EMAIL, URL and
            // date/phone part kinds take their pattern text from it.
            BuildPartsInfoList();
            BuildQuantifiersList();

            object builderPatternModelValue = _activityModel.Properties[builderPatternPtyName]?.Value?.GetCurrentValue();
            object patternModelValue = _activityModel.Properties[patternPtyName]?.Value?.GetCurrentValue();
            
            // When both a builder string and a literal pattern exist, the pattern counts as
            // modified only if the two differ. For example, a builder value "a+" with a literal
            // "b+" makes Pattern "b+", and the builder then opens with one advanced part holding
            // "b+".
            if (builderPatternModelValue is string bpmv && patternModelValue is InArgument<string> pmv)
            {
                if (pmv?.Expression is Literal<string> l && bpmv != l.Value)
                {
                    Pattern = l.Value;
                    wasPatternModified = true;
                }
            }
            else if (patternModelValue is InArgument<string> pmv1 && pmv1?.Expression is Literal<string> l1)
            {
                // Without a builder string, any literal pattern is treated as modified, so the
                // advanced part is built from it.
                Pattern = l1.Value;
                wasPatternModified = true;
            }

            // Receives modelPtyName, not builderPatternPtyName, so the JSON that may be
            // deserialized comes from a different property than the string compared above.
            InitializeRegExBuilderParts(wasPatternModified, patternPtyName, modelPtyName, regexOptionPtyName);
            
            NotifyPropertyChanged(nameof(FullExpression));
           
            // Runs one highlight pass so any sample text already in the viewer shows its matches
            // as soon as the dialog opens.
            HighlightFoundMatches();
            _isInitializing = false;
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Loads the embedded XML resource whose name ends with ".RegexBuilder.Templates.xml".
        /// Single throws if no resource, or more than one, has that suffix. Each template is copied
        /// with its localized display name and numbered in file order starting at 0.
        /// </summary>
        private void BuildTemplatesList()
        {
            RegExTemplateCollection templates = null;
            var assembly = typeof(RegExTemplate).Assembly;
            var resourceName = assembly.GetManifestResourceNames().Single(p => p.EndsWith(".RegexBuilder.Templates.xml"));
            using (Stream templateStream = assembly.GetManifestResourceStream(resourceName))
            {
                var templateFileserializer = new XmlSerializer(typeof(RegExTemplateCollection));
                templates = (RegExTemplateCollection)templateFileserializer.Deserialize(templateStream);
            }

            var index = 0;
            foreach (var regExTemplate in templates.TemplateCollection)
            {
                Templates.Add(new RegExTemplate
                {
                    TemplateIndex = index,
                    TemplateNameResourceKey = regExTemplate.TemplateNameResourceKey,
                    TemplateName = RegExUtils.GetLocalizedResourceString(regExTemplate.TemplateNameResourceKey),
                    TemplateRegEx = regExTemplate.TemplateRegEx
                });
                index ++;
            }
        }

        /// <summary>
        /// The order of adds is the order the combo boxes show. ASEP and TSEP carry no pattern and
        /// are not selectable, so they act as separator entries.
        /// </summary>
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
            PartsInfo.Add(new RegExPartInfo("ASEP", "") { IsSelectable = false });
            PartsInfo.Add(new RegExPartInfo("ADV", "") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("TSEP", "") { IsSelectable = false });
            PartsInfo.Add(new RegExPartInfo("EMAIL", RegExUtils.GetTemplateRegEx(Templates, "EmailTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("URL", RegExUtils.GetTemplateRegEx(Templates, "URLTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("USDATE", RegExUtils.GetTemplateRegEx(Templates, "USDateTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("USPHONE", RegExUtils.GetTemplateRegEx(Templates, "USPhoneTemplateName")) { IsSelectable = true });
        }

        /// <summary>
        /// The quantifier kinds are created from IDs only; their display names and default first
        /// and second values come from RegExQuantifier.
        /// </summary>
        private void BuildQuantifiersList()
        {
            QuantifiersCollection.Add(new RegExQuantifier("EXT"));
            QuantifiersCollection.Add(new RegExQuantifier("ANY"));
            QuantifiersCollection.Add(new RegExQuantifier("OOM"));
            QuantifiersCollection.Add(new RegExQuantifier("ZOO"));
            QuantifiersCollection.Add(new RegExQuantifier("BXYT"));
        }

        /// <summary>
        /// Default state when there is no stored data: IgnoreCase checked and one literal part
        /// "abc" that must occur exactly once.
        /// </summary>
        private void InitializeEmptyBuilderTab()
        {
            IgnoreCase.IsChecked = true;
            Parts.Add(new RegExPart("LIT", "EXT", 0)
            {
                OperationValue = "abc",
                QuantifierFirstValue = "1"
            });

            NotifyPropertyChanged(nameof(Parts));
        }

        /// <summary>
        /// Takes the first matching case: a modified literal pattern becomes one ADV part;
        /// otherwise stored builder JSON is deserialized into Parts; otherwise the default single
        /// part is added. Any stored options are applied to the checkbox beforehand in every case.
        /// </summary>
        private void InitializeRegExBuilderParts(bool wasPatternModified, string patternPtyName, string dtPtyName, string roptPtyName)
        {
            #region Properties

            object builderPatternModelValue = _activityModel.Properties[dtPtyName]?.Value?.GetCurrentValue();
            object patternModelValue = _activityModel.Properties[patternPtyName]?.Value?.GetCurrentValue();
            object regexOptionsModelValue = _activityModel.Properties[roptPtyName]?.Value?.GetCurrentValue();
            if (regexOptionsModelValue is RegexOptions options)
            {
                SetRegexOptionsCheckboxesBuilderTab(options);
                NotifyPropertyChanged(nameof(Options));
            }
            
            #endregion

            if (wasPatternModified)
            {
                if (patternModelValue is InArgument<string> ia)
                {
                    if (ia?.Expression is Literal<string> l)
                    {
                        Parts.Add(new RegExPart("ADV", "EXT", 0)
                        {
                            OperationValue = l.Value,
                            QuantifierFirstValue = "1"
                        });

                        NotifyPropertyChanged(nameof(Parts));
                    }
                }
            }
            else if (builderPatternModelValue is string ds)
            {
                // Replaces the collection instance instead of filling it, so the explicit
                // notification is what makes bindings pick up the new list.
                Parts = Deserialize(ds);
                NotifyPropertyChanged(nameof(Parts));
            }
            else
            {
                InitializeEmptyBuilderTab();
            }
        }
        #endregion

        private void TextboxTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers raises Elapsed on a thread-pool thread, so the work that touches WPF
            // controls is marshalled onto the dialog's dispatcher.
            this.Dispatcher.Invoke(() =>
           {
               NotifyPropertyChanged(nameof(FullExpression));
               HighlightFoundMatches();
               IsBuilderTabModified = true;
           });
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // When Alt is involved, WPF reports Key.System and puts the real key in SystemKey, so
            // both are resolved before testing for F1.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.F1)
            {
                // Opens the help page through the shell, so the default browser handles it.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://help.example/docs/regex-builder-wizard") { UseShellExecute = true });
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            // Detaching and closing the timer keeps a pending debounce from firing into a window
            // that is closing.
            _textboxTimer.Elapsed -= TextboxTimer_Elapsed;
            _textboxTimer.Close();
            Close();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            _textboxTimer.Elapsed -= TextboxTimer_Elapsed;
            _textboxTimer.Close();
            // Without builder edits, the pattern loaded at construction is kept unchanged,
            // possibly null.
            Pattern = IsBuilderTabModified ? FullExpression : Pattern;
            Close();
        }

        private void AddExpressionClick(object sender, RoutedEventArgs e)
        {
            // The new part goes right after the clicked one. For example, clicking on part 1
            // inserts at index 2, then reindexes the parts from 3 on.
            var currentIndex = GetCurrentItemIndex(sender) + 1;
            var newItem = new RegExPart("LIT", "EXT", currentIndex)
            {
                OperationValue = "abc",
                QuantifierFirstValue = "1"
            };

            Parts.Insert(currentIndex, newItem);
            UpdateExpressionIndex(currentIndex + 1);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        private void RemoveExpressionClick(object sender, RoutedEventArgs e)
        {
            // At least one part always remains, so removing the last one is ignored.
            if (Parts.Count == 1) return;

            var currentIndex = GetCurrentItemIndex(sender);
            Parts.RemoveAt(currentIndex);
            UpdateExpressionIndex(currentIndex);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        private void Operations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var currentPart = ((sender as ComboBox).Tag as RegExPart);
            // Takes the newly selected item and assumes the selection change added one.
            var selectedOperation = (e.AddedItems[0] as RegExPartInfo);

            // Only a change of operation kind resets the part's text to that kind's default;
            // reselecting the same kind keeps the user's text. The builder is marked modified in
            // both cases.
            if (currentPart.OperationID != selectedOperation.OperationID)
            {
                currentPart.OperationValue = PartsInfo.First(o => o.OperationID == selectedOperation.OperationID).OperationText;
                currentPart.OperationName = PartsInfo.First(o => o.OperationID == selectedOperation.OperationID).OperationDisplayName;
                currentPart.OperationID = selectedOperation.OperationID;
            }

            IsBuilderTabModified = true;
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
        }

        private void Quantifiers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var currentPart = ((sender as ComboBox).Tag as RegExPart);
            var selectedOperation = (e.AddedItems[0] as RegExQuantifier);

            // Unlike operations, reselecting the same quantifier doesn't mark the builder as
            // modified.
            if (currentPart.QuantifierID != selectedOperation.QuantifierID)
            {
                currentPart.QuantifierFirstValue = QuantifiersCollection.First(q => q.QuantifierID == selectedOperation.QuantifierID).QuantifierFirstValue;
                currentPart.QuantifierSecondValue = QuantifiersCollection.First(q => q.QuantifierID == selectedOperation.QuantifierID).QuantifierSecondValue;
                currentPart.QuantifierName = QuantifiersCollection.First(q => q.QuantifierID == selectedOperation.QuantifierID).QuantifierName;
                currentPart.QuantifierID = selectedOperation.QuantifierID;
                IsBuilderTabModified = true;
            }

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicking on part 2 gives 1, so part 2 moves to index 1 and indexes are renumbered
            // from 1. The first part yields -1 and stays put.
            var currentIndex = GetCurrentItemIndex(sender) - 1;
            if (currentIndex == -1) return;
            Parts.Move(currentIndex + 1, currentIndex);
            UpdateExpressionIndex(currentIndex);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicking on part 1 of 3 gives 2, so part 1 moves to index 2 and indexes are
            // renumbered from 1. The last part yields Count and stays put.
            var currentIndex = GetCurrentItemIndex(sender) + 1;
            if (currentIndex == Parts.Count) return;
            Parts.Move(currentIndex - 1, currentIndex);
            UpdateExpressionIndex(currentIndex - 1);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        private void RtbViewer_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Applying highlight formatting raises TextChanged itself, so without this guard each
            // highlight would trigger another one.
            if (_isHighliting)
                return;
            HighlightFoundMatches();
        }

        private void ExpressionText_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Stopping before starting resets the countdown, so rapid edits cause only one
            // recompose 700 ms after the last of them.
            _textboxTimer?.Stop();

            // restart Timer to give extra loading time
            _textboxTimer?.Start();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;

            NotifyPropertyChanged(nameof(Options));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;

            NotifyPropertyChanged(nameof(Options));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        private void Quantifier_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a non-digit, so the quantifier boxes accept
            // only digits from the keyboard.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void SetRegexOptionsCheckboxesBuilderTab(RegexOptions options)
        {
            // Only the IgnoreCase flag is reflected in the UI; any other flags in the stored value
            // are dropped.
            IgnoreCase.IsChecked = false;

            if (options.HasFlag(RegexOptions.IgnoreCase))
                IgnoreCase.IsChecked = true;
        }

        /// <summary>
        /// Renumbers Index for every part from index to the end; positions before index are
        /// unaffected by the change.
        /// </summary>
        private void UpdateExpressionIndex(int index)
        {
            for (int i = index; i < Parts.Count; i++)
                Parts[i].Index = i;
        }

        /// <summary>
        /// The clicked button's Tag holds the part's position as a boxed int; a sender that isn't a
        /// Button gives -1.
        /// </summary>
        private int GetCurrentItemIndex(object sender) => sender is Button button ? (int)button.Tag : -1;

        private RegexOptions ComposeRegexOptions()
        {
            RegexOptions options = RegexOptions.None;

            // An indeterminate (null) checkbox leaves the options at None, the same as unchecked.
            if (IgnoreCase.IsChecked.HasValue)
                if (IgnoreCase.IsChecked.Value)
                    options |= RegexOptions.IgnoreCase;

            return options;
        }

        private void HighlightFoundMatches()
        {
            _isHighliting = true;
            try
            {
                // Both position lists are computed from the same text, expression and options.
                // Group captures identical to a full match are then removed by the equality
                // comparer.
                _foundMatchPositions = RegExUtils.GetFullMatchPositions(_inputText, FullExpression, Options);
                _groupCapturesPositions = RegExUtils.GetGroupCapturesPositions(_inputText, FullExpression, Options);
                _groupCapturesPositions = _groupCapturesPositions.Except(_foundMatchPositions, new RegExMatchPositionEqualityComparer()).ToList();
                TextRange tr = new TextRange(rtbViewer.Document.ContentStart, rtbViewer.Document.ContentEnd);
                // Clearing all formatting first removes highlights from the previous pass before
                // the new ones are applied.
                tr.ClearAllProperties();
                FullExpressionTB.BorderThickness = rtbViewer.BorderThickness;
                FullExpressionTB.BorderBrush = rtbViewer.BorderBrush;
                var matches = new List<TextRange>();
                var captures = new List<TextRange>();

                // When the first reported match position has Start -1, the expression box border
                // turns red; otherwise it copies the viewer's border.
                if (_foundMatchPositions.FirstOrDefault()?.Start == -1)
                {
                    FullExpressionTB.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 5, 0));
                }

                // With nothing to highlight, the method stops here, leaving the text cleared of
                // formatting.
                if (!_foundMatchPositions.Any() && !_groupCapturesPositions.Any())
                    return;

                FlowDocumentUtils flowDoc = new FlowDocumentUtils(rtbViewer.Document);

                // flow document is oganised in paragraphs
                // fetch indexing offsets for each paragraph since no global indexing on tag boundries is available
                var offsets = flowDoc.GetRunsAndTextCountPerParagraphCumulative();

                // adjust matched ranges by the global offset calculated earlier
                flowDoc.AdjustMatches(_foundMatchPositions, offsets);
                // Positions are string offsets into _inputText, so both lists are shifted by the
                // per-paragraph offsets before they are turned into TextRanges.
                flowDoc.AdjustMatches(_groupCapturesPositions, offsets);

                matches = RegExUtils.BuildSelectedRanges(tr, _foundMatchPositions);
                captures = RegExUtils.BuildSelectedRanges(tr, _groupCapturesPositions);

                // Each brush comes from the window's resources when present, with a fixed fallback
                // colour otherwise.
                SolidColorBrush fullMatchBackground = (TryFindResource("FullMatchHighlight") as SolidColorBrush ?? new SolidColorBrush(Colors.DarkGray));
                SolidColorBrush fullMatchForeground = (TryFindResource("FullMatchForeground") as SolidColorBrush ?? new SolidColorBrush(Colors.Black));
                SolidColorBrush groupBackground = (TryFindResource("GroupHighlight") as SolidColorBrush ?? new SolidColorBrush(Colors.Yellow));
                SolidColorBrush groupForeground = (TryFindResource("GroupForeground") as SolidColorBrush ?? new SolidColorBrush(Colors.Black));

                foreach (var f in matches)
                {
                    f.ApplyPropertyValue(TextElement.BackgroundProperty, fullMatchBackground);
                    f.ApplyPropertyValue(TextElement.ForegroundProperty, fullMatchForeground);
                }

                // Groups are painted after full matches, so where the two overlap the group
                // colours are the ones left.
                foreach (var g in captures)
                {
                    g.ApplyPropertyValue(TextElement.BackgroundProperty, groupBackground);
                    g.ApplyPropertyValue(TextElement.ForegroundProperty, groupForeground);
                }
            }
            finally
            {
                _isHighliting = false;
            }
        }
        /// <summary>
        /// Writes Parts as a JSON array of RegExPart using the data-contract serializer, decoded as
        /// UTF-8. Any failure is rethrown as InvalidOperationException with a localized message and
        /// the original error as inner exception.
        /// </summary>
        public string Serialize()
        {
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(List<RegExPart>));

                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, Parts.ToList());
                    byte[] json = ms.ToArray();
                    return Encoding.UTF8.GetString(json, 0, json.Length);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(UiPath_System_Activities.SerializationException, ex);
            }
        }

        /// <summary>
        /// The inverse of Serialize. If the JSON doesn't yield a List&lt;RegExPart&gt;, the as cast
        /// gives null and constructing the collection fails; that failure, like a malformed input,
        /// surfaces as InvalidOperationException.
        /// </summary>
        public static ObservableCollection<RegExPart> Deserialize(string json)
        {
            try
            {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    var obj = new DataContractJsonSerializer(typeof(List<RegExPart>));
                    return new ObservableCollection<RegExPart>(obj.ReadObject(ms) as List<RegExPart>);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(UiPath_System_Activities.DeserializationException, ex);
            }
        }
    }
}
