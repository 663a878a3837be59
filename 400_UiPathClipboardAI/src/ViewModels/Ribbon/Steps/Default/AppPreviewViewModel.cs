/*
 * Builds the preview texts for one copied item: source app name, a copy-type label, a page range
 * and a relative copy time, all read from the IndicateElementData passed to the constructor. The
 * image and icon are started in the background by the constructor and are not awaited. A one-shot
 * timer keeps CopyTime current: each computation of the time text schedules the next refresh for
 * the moment the displayed minute, hour or day count changes. OnDispose stops the timer and
 * cancels the token source whose token is kept in _cancellationToken.
 */
using System;
using System.Threading;
using System.Timers;

using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Extensions;

using Timer = System.Timers.Timer;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

internal partial class AppPreviewViewModel : BaseViewModel
{
    private readonly IApplicationIconProvider _applicationIconProvider;
    private readonly IIndicatedDataService _indicatedDataService;
    private readonly DateTime _createdOn;
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly CancellationToken _cancellationToken;
    /// <summary>
    /// AutoReset is false, so the timer fires once per Start; ComputeCopyTimeText starts it again
    /// with a new interval each time.
    /// </summary>
    private readonly Timer _timer = new() { AutoReset = false };
    /// <summary>
    /// Elapsed runs on a thread-pool thread while the constructor runs on the caller's thread, so
    /// stop, re-interval and start are done under this lock.
    /// </summary>
    private readonly object _timerLock = new();
    private string _iconBase64;
    private string _imageBase64;
    private string _copyTime;

    public AppPreviewViewModel(IApplicationIconProvider applicationIconProvider,
        IIndicatedDataService indicatedDataService, IndicateElementData indicateData)
    {
        _applicationIconProvider = applicationIconProvider;
        _indicatedDataService = indicatedDataService;
        // Setting CopyTime recomputes the text, which also schedules the next refresh, so this
        // single handler keeps the timer going until disposal.
        _timer.Elapsed += (_, _) => CopyTime = ComputeCopyTimeText();
        // _createdOn must be set before ComputeCopyTimeText runs below, because the refresh
        // interval is measured from it.
        _createdOn = indicateData.CreatedOn;
        _cancellationTokenSource = new CancellationTokenSource();
        _cancellationToken = _cancellationTokenSource.Token;
        AppName = indicateData.GetDisplayName();
        IsFromAutopilot = indicateData.IsFromAutopilot;
        IsFromHistory = indicateData.IsFromHistory;
        CopyType = ComputeCopyTypeText(indicateData);
        PageRange = ComputePageRangeText(indicateData);
        // This first computation also starts the timer for the first time.
        CopyTime = ComputeCopyTimeText();
        ComputeImageAsync(indicateData).DoNotAwait();
        ComputeIconAsync(indicateData).DoNotAwait();
    }

    public string IconBase64
    {
        get => _iconBase64;
        private set => SetIfChanged(value, ref _iconBase64);
    }

    public string ImageBase64
    {
        get => _imageBase64;
        private set => SetIfChanged(value, ref _imageBase64);
    }

    public string CopyType { get; }

    public string PageRange { get; }

    public string AppName { get; }

    public bool IsFromAutopilot { get; }

    public string CopyTime
    {
        get => _copyTime;
        private set => SetIfChanged(value, ref _copyTime);
    }

    public bool IsFromHistory { get; }

    protected override void OnDispose()
    {
        base.OnDispose();
        _timer.Stop();
        _timer.Dispose();
        // The source is cancelled before it is disposed; disposing first would make Cancel throw
        // ObjectDisposedException.
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
    }

    /// <summary>
    /// Checks run in priority order, so an autopilot capture of a table shows Autopilot, and a
    /// region taken from a PDF shows Region rather than Document; anything unmatched falls back to
    /// Window, and null input gives an empty string.
    /// </summary>
    private string ComputeCopyTypeText(IndicateElementData indicateData)
    {
        if (indicateData == null)
        {
            return string.Empty;
        }

        if (indicateData.IsFromAutopilot)
        {
            return UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.Autopilot;
        }

        if (indicateData.InferredDetectionType == DetectionType.Table ||
            indicateData.InferredDetectionType == DetectionType.PdfTable)
        {
            return UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.Table;
        }

        if (indicateData is { IsRegion: true })
        {
            return UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.Region;
        }

        if (indicateData.FilePath?.IsPdfFile() == true)
        {
            return UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.Document;
        }

        if (indicateData.FilePath?.IsImageFile() == true)
        {
            return UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.ImageLabel;
        }

        return UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.Window;
    }

    private string ComputePageRangeText(IndicateElementData indicateData)
    {
        FilePageRange pageRange = indicateData?.FilePageRange;
        // The text appears only for files with more than one page, so a single-page document gets
        // an empty string even when a range is set.
        if (pageRange != null && indicateData.FilePageMaxCount > 1)
        {
            // Pages are stored zero-based and shown one-based: StartPage 0 with Count 1 formats
            // page 1, while StartPage 0 and EndPage 2 format pages 1 to 3.
            if (pageRange.Count == 1)
            {
                return string.Format(UiPath.ClipboardAI.Properties.UiPath_ClipboardAI.PageX,
                    pageRange.StartPage + 1);
            }

            return string.Format(UiPath.ClipboardAI.Properties.UiPath_ClipboardAI.PagesX_Y,
                pageRange.StartPage + 1, pageRange.EndPage + 1);
        }

        return string.Empty;
    }

    private string ComputeCopyTimeText()
    {
        lock (_timerLock)
        {
            _timer.Stop();
            TimeSpan elapsedTime = DateTime.UtcNow - _createdOn;
            TimeSpan intervalTime;
            // The interval runs to the next whole unit of elapsed time. At 2h15m, TotalHours is
            // 2.25, so FromHours(3) minus 2.25h gives a 45-minute wait; at 90 seconds,
            // FromMinutes(2) minus 1.5 minutes gives 30 seconds.
            if (elapsedTime.TotalDays >= 1)
            {
                intervalTime = TimeSpan.FromDays((int)elapsedTime.TotalDays + 1) - elapsedTime;
            }
            else if (elapsedTime.TotalHours >= 1)
            {
                intervalTime = TimeSpan.FromHours((int)elapsedTime.TotalHours + 1) - elapsedTime;
            }
            else
            {
                intervalTime = TimeSpan.FromMinutes((int)elapsedTime.TotalMinutes + 1) - elapsedTime;
            }

            _timer.Interval = intervalTime.TotalMilliseconds;
            _timer.Start();
        }

        return _createdOn.ToFriendlyTime();
    }
}
