using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Activities.System.Design.Properties;
using UiPath.Core.Activities.Design.ViewModels;

namespace UiPath.Core.Activities.Design
{
    public partial class RegExBuilderDialog : System.Windows.Window, INotifyPropertyChanged
    {
        private ModelItem _activityModel;
        private string _inputText => new TextRange(rtbViewer.Document.ContentStart, rtbViewer.Document.ContentEnd).Text;

        /// <summary>
        /// Applying highlight formatting changes the RichTextBox document, which raises TextChanged
        /// again. While this flag is set, RtbViewer_TextChanged skips re-highlighting, so
        /// highlighting does not call itself recursively.
        /// </summary>
        private bool _isHighliting = false;
        private List<RegExMatchPosition> _foundMatchPositions { get; set; } = new List<RegExMatchPosition>();
        private List<RegExMatchPosition> _groupCapturesPositions { get; set; } = new List<RegExMatchPosition>();

        private Timer _textboxTimer;

        public string Pattern { get; private set; }
        /// <summary>
        /// The getter always recomputes the options from the checkbox. The setter only raises a
        /// change notification.
        /// </summary>
        public RegexOptions Options { get => ComposeRegexOptions(); set => NotifyPropertyChanged(); }
        // This indicates that the user did any modification to the Builder widgets
        public bool IsBuilderTabModified { get; set; } = false;

        /// <summary>
        /// Setting IgnoreCase.IsChecked from the constructor raises the checkbox Checked/Unchecked
        /// handlers. The handlers do nothing while this flag is true, so loading stored options
        /// never marks the builder tab as modified.
        /// </summary>
        private bool _isInitializing = true;

        //The full expression that is formed by the parts
        public string FullExpression
        {
            // Recomputed from Parts on every read. The activity type name is passed along, and the
            // setter only notifies.
            get
            {
                var activityName = _activityModel?.ItemType?.Name;
                return RegExUtils.UpdateFullExpression(Parts, activityName);
            }
            set => NotifyPropertyChanged();
        }

        //The collection with all the parts from the Widgets
        public ObservableCollection<RegExPart> Parts { get; set; } = new ObservableCollection<RegExPart>();
        //The templates collection
        public List<RegExTemplate> Templates { get; set; } = new List<RegExTemplate>();
        //The parts
        public ObservableCollection<RegExPartInfo> PartsInfo { get; set; } = new ObservableCollection<RegExPartInfo>();
        //The quantifiers
        public ObservableCollection<RegExQuantifier> QuantifiersCollection { get; set; } = new ObservableCollection<RegExQuantifier>();

        #region Constructor

        /// <summary>
        /// The main constructor; initializes all of the fields, the message translations and all the required UI properties
        /// </summary>
        /// <param name="ownerActivity">The Activity that called the RegExBuilder</param>
        public RegExBuilderDialog(ModelItem ownerActivity)
        {
            InitializeComponent();

            _activityModel = ownerActivity;

            var builderChangedExternally = false;
            // One-shot timer used as a debounce. ExpressionText_SourceUpdated stops and restarts
            // it on every edit, so the expression refreshes 700 ms after the last keystroke rather
            // than on each one.
            _textboxTimer = new Timer { Interval = 700, AutoReset = false };
            _textboxTimer.Elapsed += TextboxTimer_Elapsed;

            BuildPartsInfoList();
            BuildQuantifiersList();

            var builderTabPattern = _activityModel.Properties["BuilderPattern"]?.Value?.GetCurrentValue();
            var visibleTabPattern = _activityModel.Properties["Pattern"]?.Value?.GetCurrentValue();

            // If BuilderPattern is a string and Pattern is a literal that differs from it, Pattern
            // was edited outside the builder. A non-literal Pattern expression leaves the flag
            // false.
            if (builderTabPattern is string builderPattern && visibleTabPattern is InArgument<string> argInVisiblePattern)
            {
                if (argInVisiblePattern?.Expression is Literal<string> visiblePattern)
                {
                    if (builderPattern != visiblePattern.Value)
                    {
                        builderChangedExternally = true;
                    }
                }
            }
            else if (visibleTabPattern is InArgument<string> argInVisible1Pattern)
            {
                if (argInVisible1Pattern?.Expression is Literal<string> visiblePattern)
                {
                    Pattern = visiblePattern.Value;
                    builderChangedExternally = true;
                }
            }

            // Parts and checkbox states must exist before the expression is notified and
            // highlighted. The initializing flag is cleared last, so checkbox changes made during
            // setup are ignored.
            InitializeRegExBuilderParts(builderChangedExternally);

            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();

            _isInitializing = false;
        }

        #endregion

        #region UI Initializations

        /// <summary>
        /// Deserializes the embedded Templates.xml resource containing all the predefined RegEx Templates
        /// </summary>
        private void BuildTemplatesList()
        {
            var res = default(RegExTemplateCollection);

            // The resource name must match the embedded path exactly. For an unknown name
            // GetManifestResourceStream returns null and deserialization cannot proceed.
            using (var templateStream = typeof(RegExTemplate).Assembly.GetManifestResourceStream("UiPath.Activities.System.Design.RegexResources.Templates.xml"))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(RegExTemplateCollection));
                res = (RegExTemplateCollection)serializer.Deserialize(templateStream);
            }

            // TemplateIndex is the template's position in the XML file.
            var idx = 0;
            foreach (var elem in res.TemplateCollection)
            {
                Templates.Add(new RegExTemplate
                {
                    TemplateIndex = idx,
                    TemplateNameResourceKey = elem.TemplateNameResourceKey,
                    TemplateName = RegExUtils.GetLocalizedResourceString(elem.TemplateNameResourceKey),
                    TemplateRegEx = elem.TemplateRegEx
                });
                idx++;
            }
        }

        /// <summary>
        /// Builds the list of the available operations, including the ones based on the predefined templates
        /// </summary>
        private void BuildPartsInfoList()
        {
            // Templates must be loaded first, because the template-based parts below look up their
            // regex by resource key.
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
            // ASEP and TSEP have empty text and are not selectable. The XAML disables their combo
            // items, so they appear in the operation list but cannot be chosen. List order is the
            // display order.
            PartsInfo.Add(new RegExPartInfo("ASEP", "") { IsSelectable = false });
            PartsInfo.Add(new RegExPartInfo("ADV", "") { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("TSEP", "") { IsSelectable = false });

            PartsInfo.Add(new RegExPartInfo("EMAIL", RegExUtils.GetTemplateRegEx(Templates, "EmailTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("URL", RegExUtils.GetTemplateRegEx(Templates, "URLTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("USDATE", RegExUtils.GetTemplateRegEx(Templates, "USDateTemplateName")) { IsSelectable = true });
            PartsInfo.Add(new RegExPartInfo("USPHONE", RegExUtils.GetTemplateRegEx(Templates, "USPhoneTemplateName")) { IsSelectable = true });
        }

        /// <summary>
        /// Builds the list of the available quantifiers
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
        /// Initializes the Widgets from the Builder in their respective order. If there is no pattern added when the Builder tab is accessed for the first time, an initial LIT part will be added
        /// </summary>
        private void InitializeEmptyBuilderTab()
        {
            IgnoreCase.IsChecked = true;
            // A new, empty builder starts with one literal part "abc" matched exactly once.
            Parts.Add(new RegExPart("LIT", "EXT", 0) { OperationValue = "abc", QuantifierFirstValue = "1" });
            NotifyPropertyChanged(nameof(Parts));
        }

        /// <summary>
        /// Initializes the RegExBuilderDialog based on the current instance of the Activity or if it was modified with the RegExBuilderDialog from the bottom part of the Properties Panel.
        /// If the builder was modified using a different dialog than this, the Pattern argument is converted to RegExBuilderDialog parts
        /// </summary>
        /// <param name="wasPatternModified">Whether the pattern was modified outside of the builder</param>
        private void InitializeRegExBuilderParts(bool wasPatternModified)
        {
            var bltCollJsonValue = _activityModel.Properties["Model"]?.Value?.GetCurrentValue();
            var patternValue = _activityModel.Properties["Pattern"]?.Value?.GetCurrentValue();
            var regExOptionValue = _activityModel.Properties["RegexOption"]?.Value?.GetCurrentValue();

            if (regExOptionValue is RegexOptions options)
            {
                SetRegexOptionsCheckboxesBuilderTab(options);
                NotifyPropertyChanged(nameof(Options));
            }
                      
            // A pattern changed from outside takes precedence over the saved Model JSON and
            // becomes a single ADV part. Any previously saved parts are not loaded.
            if (wasPatternModified)
            {
                if (patternValue is InArgument<string> patternArgument)
                {
                    if (patternArgument?.Expression is Literal<string> pattern)
                    {
                        Parts.Add(new RegExPart("ADV", "EXT", 0) { OperationValue = pattern.Value, QuantifierFirstValue = "1" });
                        NotifyPropertyChanged(nameof(Parts));
                    }
                }
                return;
            }
            else if (bltCollJsonValue is string jsonValue)
            {
                // Parts is replaced with a new collection rather than mutated, so the change
                // notification is needed to rebind the ListBox to it.
                Parts = Deserialize(jsonValue);
                NotifyPropertyChanged(nameof(Parts));
                return;
            }

            InitializeEmptyBuilderTab();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Highlights the matches if the pattern already exists when the Builder tab if loaded, after the typing in the RickTextbox or TextBox finishes
        /// </summary>
        /// <param name="sender">The textbox</param>
        /// <param name="e">The text value</param>
        private void TextboxTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Without a SynchronizingObject, a System.Timers.Timer raises Elapsed on a thread-pool
            // thread. The refresh touches the RichTextBox and bindings, so it has to be marshalled
            // to the UI thread.
            Dispatcher.Invoke(() =>
            {
                NotifyPropertyChanged(nameof(FullExpression));
                HighlightFoundMatches();
                IsBuilderTabModified = true;
            });
        }

        /// <summary>
        /// Open a link to the Activity's documentation
        /// </summary>
        /// <param name="sender">The source window</param>
        /// <param name="e">The pressed key</param>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so both
            // are checked for F1.
            if ((e.Key == Key.System ? e.SystemKey : e.Key)== Key.F1)
            {
                Process.Start(new ProcessStartInfo("https://docs.example/regex-builder-wizard"));
            }
        }

        /// <summary>
        /// Closes the RegExBuilder dialog without saving the state
        /// </summary>
        /// <param name="sender">The cancel button</param>
        /// <param name="e">The event arguments</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            // The handler is detached and the timer closed before the window closes, so a pending
            // tick cannot refresh a closed dialog.
            _textboxTimer.Elapsed -= TextboxTimer_Elapsed;
            _textboxTimer.Close();

            this.Close();
        }

        /// <summary>
        /// Closes the RegExBuilder dialog and saves the state
        /// </summary>
        /// <param name="sender">The save button</param>
        /// <param name="e">The event arguments</param>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            _textboxTimer.Elapsed -= TextboxTimer_Elapsed;
            _textboxTimer.Close();

            // Pattern is overwritten only after a builder edit. Otherwise it keeps whatever the
            // constructor seeded, possibly null.
            if (IsBuilderTabModified)
            {
                Pattern = FullExpression;
            }

            this.Close();
        }

        /// <summary>
        /// Add an empty part to the expression below the current one;
        /// </summary>
        /// <param name="sender">The + button</param>
        /// <param name="e">The event arguments</param>
        private void AddExpressionClick(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag is the part's Index, so the new part goes directly below
            // it. For example, clicking + on part 2 inserts at 3, and parts from 4 onward are
            // renumbered.
            var idx = GetCurrentItemIndex(sender) + 1;
            var newPart = new RegExPart("LIT", "EXT", idx) { OperationValue = "abc", QuantifierFirstValue = "1" };
            Parts.Insert(idx, newPart);

            // The inserted part already carries idx, so renumbering starts after it.
            UpdateExpressionIndex(idx + 1);
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        /// <summary>
        /// Removes the current part from the expression
        /// </summary>
        /// <param name="sender">The - button</param>
        /// <param name="e">The event arguments</param>
        private void RemoveExpressionClick(object sender, RoutedEventArgs e)
        {
            // Removing the only remaining part is refused.
            if (Parts.Count == 1)
            {
                return;
            }
            var idx = GetCurrentItemIndex(sender);
            Parts.RemoveAt(idx);

            // Every part after the removed one moved down by one, so renumbering starts at the
            // removed position.
            UpdateExpressionIndex(idx);
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        /// <summary>
        /// Modify the selected operation and update the expression
        /// </summary>
        /// <param name="sender">The ComboBox containing the operations</param>
        /// <param name="e">The event arguments</param>
        private void Operations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var target = (sender as ComboBox).Tag as RegExPart;
            var sel = e.AddedItems[0] as RegExPartInfo;
            // The OneWay SelectedValue binding can raise SelectionChanged with the part's current
            // ID. Comparing IDs keeps the user's typed OperationValue from being replaced by the
            // default text in that case.
            if (target.OperationID != sel.OperationID)
            {
                // A real change of operation discards the typed value and loads the default text
                // of the new operation.
                target.OperationValue = PartsInfo.First(o => o.OperationID == sel.OperationID).OperationText;
                target.OperationName = PartsInfo.First(o => o.OperationID == sel.OperationID).OperationDisplayName;
                target.OperationID = sel.OperationID;
            }
            IsBuilderTabModified = true;
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
        }

        /// <summary>
        /// Modify the selected quantifier and update the expression
        /// </summary>
        /// <param name="sender">The ComboBox containing the operations</param>
        /// <param name="e">The event arguments</param>
        private void Quantifiers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var target = (sender as ComboBox).Tag as RegExPart;
            var sel = e.AddedItems[0] as RegExQuantifier;
            if (target.QuantifierID != sel.QuantifierID)
            {
                target.QuantifierFirstValue = QuantifiersCollection.First(q => q.QuantifierID == sel.QuantifierID).QuantifierFirstValue;
                target.QuantifierSecondValue = QuantifiersCollection.First(q => q.QuantifierID == sel.QuantifierID).QuantifierSecondValue;
                target.QuantifierName = QuantifiersCollection.First(q => q.QuantifierID == sel.QuantifierID).QuantifierName;
                target.QuantifierID = sel.QuantifierID;
                IsBuilderTabModified = true;
            }
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
        }

        /// <summary>
        /// Moves the expression one place upwards
        /// </summary>
        /// <param name="sender">The ↑ button</param>
        /// <param name="e">The event arguments</param>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // idx is the destination slot. It is -1 only for the first part, which cannot move up.
            var idx = GetCurrentItemIndex(sender) - 1;
            if (idx == -1)
            {
                return;
            }
            Parts.Move(idx + 1, idx);

            // Renumbering from the destination covers both swapped parts, at idx and idx + 1.
            UpdateExpressionIndex(idx);
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        /// <summary>
        /// Moves the expression one place downwards
        /// </summary>
        /// <param name="sender">The ↓ button</param>
        /// <param name="e">The event arguments</param>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // idx equals Parts.Count only for the last part, which cannot move down.
            var idx = GetCurrentItemIndex(sender) + 1;
            if (idx == Parts.Count)
            {
                return;
            }
            Parts.Move(idx - 1, idx);

            UpdateExpressionIndex(idx - 1);
            NotifyPropertyChanged(nameof(FullExpression));
            HighlightFoundMatches();
            IsBuilderTabModified = true;
        }

        /// <summary>
        /// Highlights RegEx matches in the textbox depending on the settings from the UI components
        /// </summary>
        /// <param name="sender">The RichTextBox</param>
        /// <param name="e">The event arguments</param>
        private void RtbViewer_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_isHighliting)
            {
                HighlightFoundMatches();
            }
        }

        /// <summary>
        /// Handles the changes in the part value textboxes by restarting the delayed refresh of the expression
        /// </summary>
        /// <param name="sender">The TextBox</param>
        /// <param name="e">The event handler</param>
        private void ExpressionText_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Stop followed by Start restarts the full interval.
            _textboxTimer?.Stop();
            _textboxTimer?.Start();
        }

        /// <summary>
        /// Refreshes the options and the highlighted matches when a checkbox is checked
        /// </summary>
        /// <param name="sender">The checkbox</param>
        /// <param name="e">The event arguments</param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!_isInitializing)
            {
                NotifyPropertyChanged(nameof(Options));
                HighlightFoundMatches();
                IsBuilderTabModified = true;
            }
        }

        /// <summary>
        /// Refreshes the options and the highlighted matches when a checkbox is unchecked
        /// </summary>
        /// <param name="sender">The checkbox</param>
        /// <param name="e">The event arguments</param>
		private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!_isInitializing)
            {
                NotifyPropertyChanged(nameof(Options));
                HighlightFoundMatches();
                IsBuilderTabModified = true;
            }
        }

        /// <summary>
        /// Prevent the user from writing anything that is not a digit in the quantifier fields.
        /// </summary>
        /// <param name="sender">The textbox</param>
        /// <param name="e">The event arguments</param>
        private void Quantifier_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text containing any non-digit is rejected. Deleting text raises no TextInput,
            // so a field can still end up empty.
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        #endregion

        #region Helper Actions

        /// <summary>
        /// Adjust the IgnoreCase checkbox based on the initial pattern's option value
        /// </summary>
        /// <param name="options">The options as stored in the Activities</param>
        private void SetRegexOptionsCheckboxesBuilderTab(RegexOptions options)
        {
            // The checkbox is reset first, so only the IgnoreCase flag decides its state. Other
            // flags in options are not reflected.
            IgnoreCase.IsChecked = false;
            if (options.HasFlag(RegexOptions.IgnoreCase))
            {
                IgnoreCase.IsChecked = true;
            }
        }

        /// <summary>
        /// Updates the indexes of the UI components as the Remove, Add, Up or Down actions are executed
        /// </summary>
        /// <param name="index">The index to start updating at</param>
        private void UpdateExpressionIndex(int index)
        {
            // Keeps the invariant Parts[i].Index == i, which the buttons' Tag bindings rely on.
            // Parts before index are assumed to be numbered correctly already.
            for (int i = index; i < Parts.Count; ++i)
            {
                Parts[i].Index = i;
            }
        }

        /// <summary>
        /// Returns the current part's index in the collection
        /// </summary>
        /// <param name="sender">The component</param>
        /// <returns>The index of the current part</returns>
        private int GetCurrentItemIndex(object sender)
        {
            var btn = sender as Button;
            if (btn == null)
                return -1;

            return (int)btn.Tag;
        }

        /// <summary>
        /// Composes the RegEx options from the checkboxes of the UI
        /// </summary>
        /// <returns>The selected RegEx options</returns>
        private RegexOptions ComposeRegexOptions()
        {
            RegexOptions options = RegexOptions.None;

            // Only IgnoreCase is mapped. All other options come out as None.
            if (IgnoreCase.IsChecked.HasValue && IgnoreCase.IsChecked.Value) options |= RegexOptions.IgnoreCase;

            return options;
        }

        /// <summary>
        /// Applies highlights to the matches
        /// </summary>
        private void HighlightFoundMatches()
        {
            _isHighliting = true;
            // When highlighting, 2 different searches are valuable:
            // 1. full pattern matches: pattern is the entire Full Expression pattern
            //    these are highlighted with gray background, black foreground
            // 2. capture group matches: pattern is just the text between (caputure group) brackets
            //    these are highlighted with yellow background, while retaining black foreground

            _foundMatchPositions = RegExUtils.GetFullMatchPositions(_inputText, FullExpression, Options);
            _groupCapturesPositions = RegExUtils.GetGroupCapturesPositions(_inputText, FullExpression, Options);

            // Group captures at the same position as a full match are dropped, so they keep the
            // full-match style. Except also removes duplicate group positions, and equality is
            // decided by RegExMatchPositionEqualityComparer.
            _groupCapturesPositions = _groupCapturesPositions.Except(_foundMatchPositions, new RegExMatchPositionEqualityComparer()).ToList();

            var fullTextRange = new TextRange(rtbViewer.Document.ContentStart, rtbViewer.Document.ContentEnd);
            // Formatting left from the previous run is cleared before new ranges are painted.
            fullTextRange.ClearAllProperties();
            // The border is reset to the viewer's look on every run, so a color set by a previous
            // run disappears once the expression no longer triggers it.
            FullExpressionTB.BorderThickness = rtbViewer.BorderThickness;
            FullExpressionTB.BorderBrush = rtbViewer.BorderBrush;

            List<TextRange> fullMatchtextRanges = new List<TextRange>();
            List<TextRange> groupCaptureTextRanges = new List<TextRange>();

            // A first position whose Start is -1 recolors the expression border. An empty list
            // yields null here and leaves the border as reset above.
            if (_foundMatchPositions.FirstOrDefault()?.Start == -1)
            {
                FullExpressionTB.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 5, 0));
            }

            fullMatchtextRanges = RegExUtils.BuildSelectedRanges(fullTextRange, _foundMatchPositions);
            groupCaptureTextRanges = RegExUtils.BuildSelectedRanges(fullTextRange, _groupCapturesPositions);

            foreach (var fullMatchRange in fullMatchtextRanges)
            {
                // Theme resources are optional, and these fixed colors are used when a key is not
                // found.
                fullMatchRange.ApplyPropertyValue(TextElement.BackgroundProperty, TryFindResource("FullMatchHighlight") as SolidColorBrush ?? new SolidColorBrush(Colors.DarkGray));
                fullMatchRange.ApplyPropertyValue(TextElement.ForegroundProperty, TryFindResource("FullMatchForeground") as SolidColorBrush ?? new SolidColorBrush(Colors.Black));
            }

            // Group ranges are painted after full-match ranges, so the group style wins wherever
            // the two overlap.
            foreach (var groupCaptureRange in groupCaptureTextRanges)
            {
                groupCaptureRange.ApplyPropertyValue(TextElement.BackgroundProperty, TryFindResource("GroupHighlight") as SolidColorBrush ?? new SolidColorBrush(Colors.Yellow));
                groupCaptureRange.ApplyPropertyValue(TextElement.ForegroundProperty, TryFindResource("GroupForeground") as SolidColorBrush ?? new SolidColorBrush(Colors.Black));
            }

            _isHighliting = false;
        }

        /// <summary>
        /// Serializes the parts into a JSON string
        /// </summary>
        /// <returns>The stringified JSON</returns>
        public string Serialize()
        {
            try
            {
                // Written as List<RegExPart>, the same type Deserialize reads.
                var json = new DataContractJsonSerializer(typeof(List<RegExPart>));
                using (var ms = new MemoryStream())
                {
                    json.WriteObject(ms, Parts.ToList());
                    var bytes = ms.ToArray();
                    // DataContractJsonSerializer writes UTF-8, so the bytes are decoded with the
                    // same encoding. Deserialize encodes back with UTF-8 for the round trip.
                    return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                // The full exception is traced, then rethrown with a localized message, keeping
                // the original as the inner exception.
                Trace.TraceError($"Serialization error: {e.ToString()}");
                throw new InvalidOperationException(UiPath_System_Activities_Design.SerializationException, e);
            }
        }

        /// <summary>
        /// Deserializes a JSON string into an object type
        /// </summary>
        /// <param name="json">The stringified JSOn</param>
        /// <returns>An UI elements collection</returns>
        public static ObservableCollection<RegExPart> Deserialize(string json)
        {
            try
            {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    var ser = new DataContractJsonSerializer(typeof(List<RegExPart>));
                    // A JSON value of null yields null here. The collection constructor then
                    // throws, and the catch below wraps that exception.
                    return new ObservableCollection<RegExPart>(ser.ReadObject(ms) as List<RegExPart>);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"Deserialization error: {e.ToString()}");
                throw new InvalidOperationException(UiPath_System_Activities_Design.DeserializationException, e);
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name. For example, the Options setter
        /// raises "Options".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
