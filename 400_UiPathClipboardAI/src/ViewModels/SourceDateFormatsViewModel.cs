/*
 * Chooses which of a source element's possible date formats to use, and decides whether to show a
 * format picker or a preview of the value in the destination format. Construction and SetElement
 * both run TryDetectDateValue, which loads the candidate formats, tries the preview, and then
 * selects a pattern by priority. SetElementDateFormat later writes the chosen pattern back onto
 * the element, but only when the element lies in a table or the candidates are not equal for its
 * value.
 */
using System;
using System.Linq;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class SourceDateFormatsViewModel : BaseViewModel
    {
        #region Fields

        private readonly string _destinationDateFormat;
        private readonly ISchemaElement _targetElement;
        
        private ISchemaElement _element;
        private string[] _datePatterns;
        private string _selectedDatePattern;
        private bool _hadUserInteraction;
        private string _dateValue;
        private bool _displayDateFormattedWithDestinationFormat;
        private string _dateFormattedWithDestinationFormat;

        #endregion

        #region Constructors

        public SourceDateFormatsViewModel(ISchemaElement element, ISchemaElement targetElement, string destinationDateFormat)
        {
            _element = element;
            _targetElement = targetElement;
            _destinationDateFormat = destinationDateFormat;
            TryDetectDateValue();
        }

        #endregion

        #region Properties

        public string[] DatePatterns
        {
            get => _datePatterns;
            set
            {
                if (SetIfChanged(value, ref _datePatterns))
                    OnPropertyChanged(nameof(DisplayDatePatterns));
            }
        }

        /// <summary>
        /// The picker shows only when there is more than one candidate, and only if the element is
        /// in a table or DateTimeHelper reports that the candidates differ for DateValue.
        /// TryDetectDateValue sets DateValue before DatePatterns, so the notification raised on
        /// DatePatterns covers both.
        /// </summary>
        public bool DisplayDatePatterns => DatePatterns?.Length > 1 && (_element.IsPartOfTable() || !DateTimeHelper.AreEqualDateTimeFormatsForValue(DateValue, DatePatterns));
        
        public string SelectedDatePattern
        {
            get => _selectedDatePattern;
            set => SetIfChanged(value, ref _selectedDatePattern);
        }

        public string DateValue
        {
            get => _dateValue;
            set => SetIfChanged(value, ref _dateValue);
        }

        public bool DisplayDateFormattedWithDestinationFormat
        {
            get => _displayDateFormattedWithDestinationFormat;
            set => _displayDateFormattedWithDestinationFormat = value;
        }

        public string DateFormattedWithDestinationFormat
        {
            get => _dateFormattedWithDestinationFormat;
            set => _dateFormattedWithDestinationFormat = value;
        }

        public bool HadUserInteraction
        {
            get => _hadUserInteraction;
            set => SetIfChanged(value, ref _hadUserInteraction);
        }

        #endregion

        #region Methods

        public void SetElementDateFormat()
        {
            if (_element == null)
                return;

            // Uses the same condition as DisplayDatePatterns but without the count check. When the
            // condition fails, the element keeps its existing DateFormat.
            if (_element.IsPartOfTable() || !DateTimeHelper.AreEqualDateTimeFormatsForValue(DateValue, DatePatterns))
            {
                _element.DateFormat = SelectedDatePattern;
            }
        }

        public void SetElement(ISchemaElement element)
        {
            _element = element;
            TryDetectDateValue();
        }

        public bool ComputeDisplayDateFormattedWithDestinationFormat()
        {
            // Uses the value with any ordinal indicator removed when the helper succeeds, and the
            // raw value otherwise.
            var isDateTime = DateTimeHelper.TryExcludeOrdinalIndicator(_element.RawValue, out var withoutOrdinal);
            var date = isDateTime ? withoutOrdinal : _element.RawValue;
            
            // There is no preview without a destination format, or when the candidates differ for
            // this value. When they agree, the first candidate stands for all of them.
            if (_destinationDateFormat == null || !DateTimeHelper.AreEqualDateTimeFormatsForValue(date, _element.PossibleDateFormats))
                return false;

            DateTimeUtils.TryParseDate(date, _element.PossibleDateFormats[0], out var dateTime);
            DateFormattedWithDestinationFormat = dateTime.ToString(_destinationDateFormat);
            DisplayDateFormattedWithDestinationFormat = true;
            return true;
        }

        private void TryDetectDateValue()
        {
            // This will be true when no source/target were selected
            if (_element == null || _targetElement == null)
                return;

            // Because && binds tighter than ||, this clears the patterns when there are no
            // candidates, or when the target needs a format but none was given.
            if (_element.PossibleDateFormats == null || _targetElement.IsDateFormatRequired() && _destinationDateFormat == null)
            {
                ClearDatePatterns();
                return;
            }

            DateValue = _element.RawValue;
            var destinationDateFormat = _destinationDateFormat;
            // Captured before DatePatterns is replaced, so a previous choice survives SetElement
            // if the new candidates still include it.
            var previouslySelectedDatePattern = SelectedDatePattern;

            DatePatterns = _element.PossibleDateFormats;
            // In the preview case, the element's own format is used, or the first candidate if it
            // has none.
            if (ComputeDisplayDateFormattedWithDestinationFormat())
            {
                SelectedDatePattern = _element.DateFormat ?? DatePatterns[0];
                return;
            }

            // Priority order: the element's explicit format, then the sole candidate, then the
            // previous selection, then a candidate similar to the destination format, then the
            // first candidate.
            if (!_element.DateFormat.IsNullOrEmpty())
            {
                SelectedDatePattern = _element.DateFormat;
            }
            else if (DatePatterns.Length == 1)
            {
                SelectedDatePattern = DatePatterns.First();
            }
            else if (DatePatterns.Any(d => d.Equals(previouslySelectedDatePattern)))
            {
                SelectedDatePattern = previouslySelectedDatePattern;
            }
            else
            {
                //Try to find similar format from destination or select first format
                SelectedDatePattern = DatePatterns
                    .FirstOrDefault(f => DateTimeHelper.AreSimilarDateFormats(f, destinationDateFormat)) 
                    ?? DatePatterns.First();
            }
        }

        private void ClearDatePatterns()
        {
            // An empty array, so DisplayDatePatterns evaluates to false.
            DatePatterns = new string[0];
            SelectedDatePattern = null;
        }

        #endregion
    }
}
