/*
 * Lets the user type a page range such as "3-5", validates every edit against the document's page
 * count and a 15-page cap, and on apply pushes the range to the page-selection callback. Pages are
 * 1-based in text and display but 0-based in FilePageRange, so each conversion adds or subtracts
 * one. The last range that passed validation is kept so a bad edit can be reverted.
 */
using System;
using UiPath.ClipboardAI.Properties;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.PageSelection;

internal class RangePageSelectionOptionViewModel : BaseViewModel, IPageSelectionOptionViewModel
{
    /// <summary>
    /// This is the largest span accepted: "5-19" is 15 pages and passes, while "5-20" is 16 pages
    /// and fails.
    /// </summary>
    private const int MaxPageCount = 15;

    private readonly IPageSelectionCallback _pageSelectionCallback;
    private readonly int _pageCount;

    private string _range;
    private bool _inEditMode;
    private int _startPage;
    private int _endPage;
    private string _lastValidRange;
    private string _errorMessage;

    public RangePageSelectionOptionViewModel(IndicateElementData indicatedData, IPageSelectionCallback pageSelectionCallback)
    {
        _pageSelectionCallback = pageSelectionCallback;
        _pageCount = indicatedData.FilePageMaxCount;
        (_startPage, _endPage) = (indicatedData.FilePageRange.StartPage + 1, indicatedData.FilePageRange.EndPage + 1);
        // A stored 0-based range of 2..4 becomes pages 3 and 5, written "3-5". A single page 2..2
        // becomes "3".
        _lastValidRange = _range = _startPage == _endPage ? $"{_startPage}" : $"{_startPage}-{_endPage}";
    }

    public string Name => UiPath_ClipboardAI.Range;

    /// <summary>
    /// The count is inclusive, so "3-5" gives 5 - 3 + 1 = 3 pages.
    /// </summary>
    public string NumberOfPages => _startPage != _endPage ? string.Format(UiPath_ClipboardAI.XPages, _endPage - _startPage + 1) : UiPath_ClipboardAI.OnePage;

    public string Range
    {
        get => _range;
        set
        {
            if (!SetIfChanged(value, ref _range))
            {
                return;
            }

            // Every text change is parsed right away, so ErrorMessage and the page fields follow
            // each edit.
            ExtractRange();
        }
    }

    public string DisplayRange => _startPage != _endPage ? string.Format(UiPath_ClipboardAI.PagesXY, _startPage, _endPage) : string.Format(UiPath_ClipboardAI.PageX, _startPage);

    public bool InEditMode
    {
        get => _inEditMode;
        set => SetIfChanged(value, ref _inEditMode);
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        set => SetIfChanged(value, ref _errorMessage);
    }

    public void Execute()
    {
        // Converts the 1-based pages back to a 0-based FilePageRange. The returned task is not
        // awaited.
        _pageSelectionCallback.UpdateRange(new FilePageRange(_startPage - 1, _endPage - 1)).DoNotAwait();
    }

    public void Select()
    {
        // Opening the option restarts editing from the last valid text, discarding any leftover
        // invalid input.
        Range = _lastValidRange;
        InEditMode = true;
    }

    public void ResetRange()
    {
        InEditMode = false;
        Range = _lastValidRange;
    }

    public void ApplyRange()
    {
        // A null ErrorMessage, meaning the text was never validated, counts as no error. On error
        // the editor stays open and the text reverts to the last valid range; re-parsing that text
        // restores the page fields and clears the message. On success the range is committed, both
        // display properties are notified, and the range is sent.
        InEditMode = !ErrorMessage.IsNullOrEmpty();
        if (ErrorMessage.IsNullOrEmpty())
        {
            _lastValidRange = Range;
            OnPropertyChanged(nameof(DisplayRange));
            OnPropertyChanged(nameof(NumberOfPages));
            Execute();
        }
        else
        {
            Range = _lastValidRange;
        }
    }

    public void UpdateLastValidRange()
    {
        // Records the current text only while it validates.
        if (ErrorMessage.IsNullOrEmpty())
        {
            _lastValidRange = Range;
        }
    }

    public override string ToString()
    {
        return DisplayRange;
    }

    private bool ExtractRange()
    {
        // Checks run in this order: parse, page order, positive start, page count, span. The first
        // failure sets its message and stops. The page fields already hold the parsed values even
        // when a later check fails.
        if (!FilePageRange.TryParse(Range, out var filePageRange))
        {
            SetValidationError(UiPath_ClipboardAI.RangeValidationMessage);
            return false;
        }

        (_startPage, _endPage) = (filePageRange.StartPage + 1, filePageRange.EndPage + 1);
        if (_startPage > _endPage)
        {
            SetValidationError(UiPath_ClipboardAI.RangeValidationOrderOfPages);
            return false;
        }

        // A start below 1 means the parsed 0-based start was negative.
        if (_startPage < 1)
        {
            SetValidationError(UiPath_ClipboardAI.RangeValidationPositiveNumbers);
            return false;
        }

        // For a 10-page document, "8-11" fails here.
        if (_endPage > _pageCount)
        {
            SetValidationError(string.Format(UiPath_ClipboardAI.RangeValidationExceedingPageCount, _pageCount));
            return false;
        }

        if (_endPage - _startPage + 1 > MaxPageCount)
        {
            SetValidationError(string.Format(UiPath_ClipboardAI.RangeValidationMaxNumberOfPages, MaxPageCount));
            return false;
        }

        // An empty string, not null, marks a range that passed every check.
        ErrorMessage = string.Empty;
        return true;
    }

    private void SetValidationError(string message)
    {
        ErrorMessage = message;
    }
}
