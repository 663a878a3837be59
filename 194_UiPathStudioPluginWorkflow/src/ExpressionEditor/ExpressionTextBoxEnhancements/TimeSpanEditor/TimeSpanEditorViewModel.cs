/*
 * Edits a TimeSpan property through separate day, hour, minute, second and millisecond fields and
 * writes the result back as a literal. The constructor first decides which parts are editable from
 * the property's Include and Exclude metadata. It then parses the editor's current text as a
 * TimeSpan expression, falls back to a default when that fails, and splits the value into the five
 * fields. Each string property setter checks its input against a fixed range and keeps the
 * previous value on bad input. OnConfirmed rebuilds the TimeSpan from all five fields, treating
 * cleared ones as zero.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.Editors;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TimeSpanEditor
{
    internal class TimeSpanEditorViewModel : BaseExpressionToolWindowViewModel
    {
        /// <summary>
        /// Without metadata, days are left out and the other four parts are editable.
        /// </summary>
        private const TimeSpanEditableParts DefaultEditableParts = TimeSpanEditableParts.Hours |
                                                                   TimeSpanEditableParts.Minutes |
                                                                   TimeSpanEditableParts.Seconds |
                                                                   TimeSpanEditableParts.Milliseconds;

        private readonly ModelProperty _editableProperty;

        /// <summary>
        /// Fixed choices offered to the view; the setters accept any value within range, not only
        /// these entries.
        /// </summary>
        public IReadOnlyList<int> DayValues { get; } = new[] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10};
        public IReadOnlyList<int> HourValues { get; } = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        public IReadOnlyList<string> MinuteValues { get; } = new[] { "0", "15", "30", "45" };
        public IReadOnlyList<string> SecondValues { get; } = new[] { "0", "15", "30", "45" };
        public IReadOnlyList<string> MillisecondValues { get; } = new[] { "0", "100", "200", "300", "400", "500", "600", "700", "800", "900" };

        /// <summary>
        /// Null means the field was cleared; a cleared field counts as zero on confirmation.
        /// </summary>
        int? _days;
        int? _hours;
        int? _minutes;
        int? _seconds;
        int? _milliseconds;

        public TimeSpanEditorViewModel(IExpressionEditorWrapper editor, IExpressionService expressionService)
        {
            _editableProperty = editor.GetUnderlyingProperty();

            EditableParts = GetTimeSpanEditableParts(_editableProperty);

            var editableValue = GetEditorTimeSpanValue(editor, expressionService, EditableParts);

            // Fields take the components of the parsed value, so 1.02:03:04.5 loads as 1, 2, 3, 4
            // and 500.
            _days = editableValue.Days;
            _hours = editableValue.Hours;
            _minutes = editableValue.Minutes;
            _seconds = editableValue.Seconds;
            _milliseconds = editableValue.Milliseconds;

            EditorTitle = LocalizationResources.strings.TimeSpanEditor_Title;
        }

        public TimeSpanEditableParts EditableParts { get; }

        public string Days
        {
            get => _days?.ToString();
            // Accepted range runs from zero up to the day count of TimeSpan.MaxValue.
            set => SetIfChanged(GetIntValue(value, _days, 0, TimeSpan.MaxValue.Days), ref _days, nameof(Days));
        }

        public string Hours
        {
            get => _hours?.ToString();
            set => SetIfChanged(GetIntValue(value, _hours, 0, 23), ref _hours, nameof(Hours));
        }

        public string Minutes
        {
            get => _minutes?.ToString();
            set => SetIfChanged(GetIntValue(value, _minutes, 0, 59), ref _minutes, nameof(Minutes));
        }

        public string Seconds
        {
            get => _seconds?.ToString();
            set => SetIfChanged(GetIntValue(value, _seconds, 0, 59), ref _seconds, nameof(Seconds));
        }

        public string Milliseconds
        {
            get => _milliseconds?.ToString();
            set => SetIfChanged(GetIntValue(value, _milliseconds, 0, 999), ref _milliseconds, nameof(Milliseconds));
        }

        public override bool OnConfirmed()
        {
            // All five fields are used regardless of EditableParts, with cleared fields as zero;
            // for example days empty, hours 1, minutes 30, seconds and milliseconds 0 gives
            // 01:30:00.
            _editableProperty.SetAsLiteral(new TimeSpan(_days ?? 0, _hours ?? 0, _minutes ?? 0, _seconds ?? 0, _milliseconds ?? 0));
            return true;
        }

        private TimeSpan GetEditorTimeSpanValue(IExpressionEditorWrapper editor, IExpressionService expressionService, TimeSpanEditableParts editableParts)
        {
            // Only text that the expression service tokenizes against TimeSpan and that
            // ExpressionUtils can parse is used; anything else gives the default.
            if (editor.TryGetValue(out string modelValue))
            {
                UiPathExpression tokens2 = expressionService.GetTokenizedExpression(modelValue, null, typeof(TimeSpan).AssemblyQualifiedName);
                if (tokens2 != null && ExpressionUtils.TryParseTimeSpan(tokens2, out TimeSpan ts))
                    return ts;
            }

            return GetDefaultTimeSpan(editableParts);
        }

        private TimeSpan GetDefaultTimeSpan(TimeSpanEditableParts editableParts) 
            => editableParts.HasFlag(TimeSpanEditableParts.Minutes) ? TimeSpan.FromMinutes(30) : default;

        private TimeSpanEditableParts GetTimeSpanEditableParts(ModelProperty property)
        {
            TimeSpanEditableParts editableParts = DefaultEditableParts;
            // Metadata entries apply in order, so a later Include or Exclude of the same part
            // overrides an earlier one; for example Exclude Seconds followed by Include Seconds
            // leaves seconds editable.
            foreach ((string identifier, string value) in property.GetMetadata())
            {
                if (identifier == "Include" || identifier == "Exclude")
                {
                    // Unrecognized part names are ignored.
                    if (TryGetEditablePart(value, out TimeSpanEditableParts part))
                    {
                        switch (identifier)
                        {
                            case "Include":
                                editableParts |= part;
                                break;
                            case "Exclude":
                                editableParts &= ~part;
                                break;
                        }
                    }
                }
            }

            return editableParts;
        }

        private bool TryGetEditablePart(string editablePartText, out TimeSpanEditableParts editablePart)
        {
            switch (editablePartText)
            {
                case "Days":
                    editablePart = TimeSpanEditableParts.Days;
                    break;
                case "Hours":
                    editablePart = TimeSpanEditableParts.Hours;
                    break;
                case "Minutes":
                    editablePart = TimeSpanEditableParts.Minutes;
                    break;
                case "Seconds":
                    editablePart = TimeSpanEditableParts.Seconds;
                    break;
                case "Milliseconds":
                    editablePart = TimeSpanEditableParts.Milliseconds;
                    break;
                default:
                    editablePart = TimeSpanEditableParts.None;
                    return false;
            }
            return true;
        }

        private int? GetIntValue(string value, int? _field, int minValue, int maxValue)
        {
            // Blank input clears the field to null.
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Unparsable or out-of-range input keeps the current value; for example Hours set to
            // 25 while holding 3 stays 3.
            if (int.TryParse(value, out var intValue) && intValue >= minValue && intValue <= maxValue)
                return intValue;
            else
                return _field;
        }
    }
}
