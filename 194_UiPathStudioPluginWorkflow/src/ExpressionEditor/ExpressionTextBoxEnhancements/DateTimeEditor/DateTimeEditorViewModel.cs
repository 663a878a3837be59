/*
 * Backs the date/time editor. It reads the edited property's metadata to decide whether a date, a
 * time or both are edited. It starts from the parsed current expression or a noon default. On OK
 * it writes a "New DateTime(...)" expression back to the property.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using strings = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor
{
    internal class DateTimeEditorViewModel : BaseExpressionToolWindowViewModel
    {
        private DateTime _dateTimeValue;
        private readonly ModelProperty _editableProperty;

        /// <summary>
        /// Order matters here. The property must be read before the editable part is found, and the
        /// title depends on the editable part.
        /// </summary>
        public DateTimeEditorViewModel(IExpressionEditorWrapper editor, IExpressionService expressionService)
        {
            _editableProperty = editor.GetUnderlyingProperty();
            EditablePart = GetDateTimeEditablePart(_editableProperty);
            DateTimeValue = GetEditorDateTimeValue(editor, expressionService);
            EditorTitle = GetWindowTitle(EditablePart);
        }

        private string GetWindowTitle(DateTimeEditablePart editablePart)
        {
            switch (editablePart)
            {
                case DateTimeEditablePart.Date:
                    return strings.DateTimeEditor_ChooseDateTitle;
                case DateTimeEditablePart.Time:
                    return strings.DateTimeEditor_ChooseTimeTitle;
                default:
                    return strings.DateTimeEditor_ChooseDateTimeTitle;
            }
        }

        public DateTime DateTimeValue
        {
            get { return _dateTimeValue; }
            set { SetIfChanged(value, ref _dateTimeValue); }
        }

        public DateTimeEditablePart EditablePart { get; }

        /// <summary>
        /// Always returns true, so the window closes. No base validation is run.
        /// </summary>
        public override bool OnConfirmed()
        {
            switch (EditablePart)
            {
                case DateTimeEditablePart.Date:
                    // Only year, month and day are kept; the time of day is dropped.
                    _editableProperty.SetValueFromString($"New DateTime({DateTimeValue.Year}, {DateTimeValue.Month}, {DateTimeValue.Day})");
                    break;
                case DateTimeEditablePart.Time:
                    // use the max year (9999) for time only
                    _editableProperty.SetValueFromString($"New DateTime({DateTime.MaxValue.Year}, 1, 1, {DateTimeValue.Hour}, {DateTimeValue.Minute}, {DateTimeValue.Second})");
                    break;
                case DateTimeEditablePart.DateTime:
                    // Milliseconds are not written, so a value loses any sub-second part.
                    _editableProperty.SetValueFromString($"New DateTime({DateTimeValue.Year}, {DateTimeValue.Month}, {DateTimeValue.Day}, {DateTimeValue.Hour}, {DateTimeValue.Minute}, {DateTimeValue.Second})");
                    break;
            }

            return true;
        }

        /// <summary>
        /// The first "RealType" entry decides the result. "Date" gives Date and "Time" gives Time.
        /// Any other value, or no such entry, gives DateTime.
        /// </summary>
        private DateTimeEditablePart GetDateTimeEditablePart(ModelProperty property)
        {
            var metadata = property.GetMetadata();
            foreach (var (metaKey, metaValue) in metadata)
            {
                if (metaKey == "RealType")
                {
                    switch (metaValue)
                    {
                        case "Date":
                            return DateTimeEditablePart.Date;
                        case "Time":
                            return DateTimeEditablePart.Time;
                        default:
                            return DateTimeEditablePart.DateTime;
                    }
                }
            }

            return DateTimeEditablePart.DateTime;
        }

        private DateTime GetEditorDateTimeValue(IExpressionEditorWrapper editor, IExpressionService expressionService)
        {
            if (editor.TryGetValue(out string expr))
            {
                // The expression is tokenized as a DateTime. Only a non-null result that parses
                // gives the starting value.
                var tokenizedExpression = expressionService.GetTokenizedExpression(expr, null, typeof(DateTime).AssemblyQualifiedName);
                if (tokenizedExpression != null && tokenizedExpression.TryParseDateTime(out var dt, out _, out _))
                {
                    return dt;
                }
            }

            // When the value is missing or cannot be parsed, the fallback is today's date at
            // 12:00:00.
            var now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, 12, 0, 0);
        }
    }
}
