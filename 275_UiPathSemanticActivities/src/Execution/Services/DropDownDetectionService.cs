/*
 * Finds the screen area of an opened dropdown's option list by comparing screenshots taken before
 * and after the dropdown opens. The changed pixels from the vision service are grouped by row and
 * by column and scanned for long horizontal and vertical runs. Those runs are then paired into
 * rectangles whose corners meet within a pixel tolerance. The rectangles are ranked by height, and
 * one is picked by where it sits relative to the dropdown control, with an area just below it
 * preferred. The pixel comparison, the pairing and the area choice poll the timeout token and stop
 * early; in debug mode the candidates and the pick are drawn onto the after image and saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Execution.Services;

internal class DropDownDetectionService : IDropDownDetectionService
{
    /// <summary>
    /// Pixel tolerance used when matching line ends and corners in IsSamePoint and when comparing
    /// horizontal line ends in GetCandidateAreas.
    /// </summary>
    private const int Deviation = 30;
    /// <summary>
    /// Height in pixels of the bands searched above, below and around the dropdown in
    /// TryFindRelevantArea.
    /// </summary>
    private const int Distance = 100;

    private readonly IVisionService _visionService;
    private readonly IPersistenceService _persistenceService;
    private readonly IConfigService _configService;

    public DropDownDetectionService(
        IVisionService visionService,
        IPersistenceService persistenceService,
        IConfigService configService)
    {
        _visionService = visionService;
        _persistenceService = persistenceService;
        _configService = configService;
    }

    /// <summary>
    /// Runs on the thread pool and returns Rectangle.Empty if the timeout is hit after the pixel
    /// comparison or if no rectangle can be built from the lines.
    /// </summary>
    public Task<Rectangle> GetDropDownOptionsAreaAsync(
        Bitmap beforeOpen,
        Bitmap afterOpen,
        Rectangle dropdownArea,
        TimeoutToken timeoutToken)
    {
        return Task.Run(async () =>
        {
            var differentPixels = _visionService.GetDifferentPixels(beforeOpen, afterOpen);
            if (timeoutToken.IsCancellationRequested || timeoutToken.IsInitialTimeoutExpired)
            {
                return Rectangle.Empty;
            }

            if (!TryGetAreaByLines(differentPixels, afterOpen, out var candidateAreas, timeoutToken))
            {
                return Rectangle.Empty;
            }

            // candidateAreas arrives sorted tallest first, so the fallback in
            // GetDropDownOptionsArea picks the tallest candidate.
            var optionsArea = GetDropDownOptionsArea(candidateAreas, dropdownArea, timeoutToken);
            // The debug save is awaited before the result is returned, so in debug mode the
            // screenshot write adds to the call's duration.
            await SaveDetectionAsync(afterOpen, candidateAreas, optionsArea, dropdownArea);

            return optionsArea;
        });
    }

    /// <summary>
    /// Falls back to the first candidate when no area lies near the dropdown or when the timeout
    /// expires during the search. An empty array yields Rectangle.Empty through FirstOrDefault.
    /// </summary>
    public Rectangle GetDropDownOptionsArea(
        Rectangle[] candidateAreas,
        Rectangle dropdownArea,
        TimeoutToken timeoutToken)
    {
        if (!TryFindRelevantArea(candidateAreas, dropdownArea, out var area, timeoutToken))
        {
            area = candidateAreas.FirstOrDefault();
        }
        return area;
    }

    private async Task SaveDetectionAsync(
        Image afterOpen,
        Rectangle[] candidateAreas,
        Rectangle mainArea,
        Rectangle dropdownArea)
    {
        if (candidateAreas.Length == 0 || !_configService.IsDebugModeEnabled)
        {
            return;
        }

        // Draws onto a copy so that afterOpen itself is not changed. Red marks the other
        // candidates, magenta marks the chosen area and green marks the dropdown.
        using var debugImage = new Bitmap(afterOpen.Size.Width, afterOpen.Size.Height);
        using (var graphics = Graphics.FromImage(debugImage))
        {
            graphics.DrawImage(afterOpen,
                new Rectangle(0, 0, afterOpen.Size.Width, afterOpen.Size.Height),
                new Rectangle(0, 0, afterOpen.Size.Width, afterOpen.Size.Height),
                GraphicsUnit.Pixel);
            using (var redPen = new Pen(Color.FromArgb(255, 0, 0), 1))
            using (var magentaPen = new Pen(Color.FromArgb(255, 0, 255), 1))
            {
                foreach (var area in candidateAreas)
                {
                    graphics.DrawRectangle(area == mainArea ? magentaPen : redPen, area);
                }
            }

            using var greenPen = new Pen(Color.Green, 1);
            graphics.DrawRectangle(greenPen, dropdownArea);
        }

        await _persistenceService.SaveScreenshotAsync(debugImage, "dropDownDetection");
    }

    /// <summary>
    /// For a dropdown at (100,200) sized 150x30, the below band covers y 235–335, the above band
    /// covers y 95–195, and the close band covers y 150–250, all at the dropdown's x range.
    /// </summary>
    private static bool TryFindRelevantArea(
        Rectangle[] candidateAreas,
        Rectangle mainArea,
        out Rectangle result,
        TimeoutToken timeoutToken)
    {
        result = Rectangle.Empty;
        var areaBelow = new Rectangle(mainArea.X, mainArea.Bottom + 5, mainArea.Width, Distance);
        var areaAbove = new Rectangle(mainArea.X, mainArea.Top - Distance - 5, mainArea.Width, Distance);
        var closeToMainArea = new Rectangle(mainArea.X, mainArea.Y - 50, mainArea.Width, Distance);

        Rectangle higherArea = Rectangle.Empty;
        Rectangle belowArea = Rectangle.Empty;
        foreach (var candidateArea in candidateAreas)
        {
            if (timeoutToken.IsCancellationRequested || timeoutToken.IsInitialTimeoutExpired)
            {
                result = Rectangle.Empty;
                return false;
            }
            // The first candidate touching the below band wins at once. Because candidates come
            // tallest first, this is the tallest such area.
            if (areaBelow.IntersectsWith(candidateArea))
            {
                result = candidateArea;
                return true;
            }

            // Only the first hit per band is kept. Because of the else, a candidate taken as
            // higherArea is not also tested against the close band.
            if (higherArea.IsEmpty && areaAbove.IntersectsWith(candidateArea))
            {
                higherArea = candidateArea;
            }
            else if (belowArea.IsEmpty && closeToMainArea.IntersectsWith(candidateArea))
            {
                belowArea = candidateArea;
            }
        }

        if (!higherArea.IsEmpty)
        {
            result = higherArea;
        }

        // When both an above and a close candidate were found, the close one overrides the above
        // one.
        if (!belowArea.IsEmpty)
        {
            result = belowArea;
        }

        return !result.IsEmpty;
    }

    private static bool TryGetAreaByLines(
        Point[] pixels,
        Bitmap afterOpen,
        out Rectangle[] optionsArea,
        TimeoutToken timeoutToken)
    {
        optionsArea = null;

        // The HashSets drop duplicate coordinates. Rows and columns with no changed pixel get no
        // key, which the line scanners skip.
        Dictionary<int, ISet<int>> yPerX = pixels
            .GroupBy(p => p.X)
            .ToDictionary(g => g.Key, g => (ISet<int>)new HashSet<int>(g.Select(p => p.Y)));
        Dictionary<int, ISet<int>> xPerY = pixels
            .GroupBy(p => p.Y)
            .ToDictionary(g => g.Key, g => (ISet<int>)new HashSet<int>(g.Select(p => p.X)));

        // Sorting by start X matters because GetCandidateAreas looks for a right edge by scanning
        // the vertical lines from the end.
        Line[] verticalLines = GetVerticalLines(yPerX, afterOpen.Size).OrderBy(l => l.P1.X).ToArray();
        Rectangle[] candidateAreas = GetCandidateAreas(
            GetHorizontalLines(xPerY, afterOpen.Size).OrderBy(l => l.P1.Y).ToArray(), verticalLines,
            timeoutToken).ToArray();
        if (candidateAreas.Length == 0)
        {
            return false;
        }

        optionsArea = candidateAreas.OrderByDescending(a => a.Height).ToArray();
        return true;
    }

    private static IEnumerable<Rectangle> GetCandidateAreas(
        Line[] horizontalLines,
        Line[] verticalLines,
        TimeoutToken timeoutToken)
    {
        // Holds the last emitted area for the nesting check. While it is still empty no line is
        // skipped, because every horizontal line ends at x ≥ 50 and so fails the right-edge test
        // against 0.
        Rectangle currentArea = Rectangle.Empty;
        for (int i = 0; i < horizontalLines.Length; i++)
        {
            if (timeoutToken.IsCancellationRequested || timeoutToken.IsInitialTimeoutExpired)
            {
                yield break;
            }

            Line topLine = horizontalLines[i];
            // Skips a top line that lies horizontally within the last area, with Deviation slack
            // on each side, and starts above that area's bottom, so that lines inside an already
            // found list are not turned into new areas.
            if (topLine.P1.X >= currentArea.Left || Math.Abs(currentArea.Left - topLine.P1.X) <= Deviation)
            {
                if (topLine.P2.X <= currentArea.Right || Math.Abs(topLine.P2.X - currentArea.Right) <= Deviation)
                {
                    if (topLine.P1.Y < currentArea.Bottom)
                    {
                        continue;
                    }
                }
            }

            List<Line> verLines = null;
            // Scanning from the lowest line upward means the farthest matching bottom line is
            // tried first, which gives the tallest rectangle for this top line.
            for (int j = horizontalLines.Length - 1; j > i; j--)
            {
                if (timeoutToken.IsCancellationRequested || timeoutToken.IsInitialTimeoutExpired)
                {
                    yield break;
                }

                Line bottomLine = horizontalLines[j];
                if (Math.Abs(topLine.P1.X - bottomLine.P1.X) > Deviation)
                {
                    continue;
                }

                if (Math.Abs(topLine.P2.X - bottomLine.P2.X) > Deviation)
                {
                    continue;
                }

                // Built once per top line: these are the vertical lines starting near either top
                // corner. If there are none, this top line cannot form an area.
                verLines ??= verticalLines.Where(l => IsSamePoint(topLine.P1, l.P1) || IsSamePoint(topLine.P2, l.P1))
                    .ToList();
                if (verLines.Count == 0)
                {
                    break;
                }

                var left = verLines.IndexOf(l => IsSamePoint(bottomLine.P1, l.P2));
                if (left == -1)
                {
                    continue;
                }

                Line right = null;
                // The vertical lines are ordered by X, so the right edge is searched from the far
                // right down to just past the left edge.
                for (var k = verLines.Count - 1; k > left; k--)
                {
                    Line line = verLines[k];
                    if (IsSamePoint(bottomLine.P2, line.P2))
                    {
                        right = line;
                        break;
                    }
                }

                if (right == null)
                {
                    continue;
                }

                // Example: top (100,50)-(300,50), bottom (102,250)-(298,250), verticals at x 100
                // and 299 give FromLTRB(100,50,300,250).
                var lineTopX = Math.Min(verLines[left].P1.X, Math.Min(topLine.P1.X, bottomLine.P1.X));
                var lineBottomX = Math.Max(right.P1.X, Math.Max(topLine.P2.X, bottomLine.P2.X));
                currentArea = Rectangle.FromLTRB(lineTopX, topLine.P1.Y, lineBottomX, bottomLine.P1.Y);
                yield return currentArea;
                // At most one area is emitted per top line.
                break;
            }
        }
    }

    /// <summary>
    /// Emits runs of consecutive changed pixels in each row that are at least minLength long. For
    /// example, changes at x 10–69 on row 5 give Line((10,5),(70,5)), with an exclusive end, while
    /// a run covering x 10–40 is dropped.
    /// </summary>
    private static IEnumerable<Line> GetHorizontalLines(
        IReadOnlyDictionary<int, ISet<int>> pixelsByY,
        Size imageSize,
        int minLength = 50)
    {
        for (var y = 0; y < imageSize.Height; y++)
        {
            if (!pixelsByY.TryGetValue(y, out var pixelsByX))
            {
                continue;
            }

            Point? start = null;
            // Going one step past the last column lets a run that touches the right edge still be
            // closed and emitted.
            for (var x = 0; x <= imageSize.Width; x++)
            {
                if (x == imageSize.Width || !pixelsByX.Contains(x))
                {
                    if (!start.HasValue)
                    {
                        continue;
                    }

                    if (x - start.Value.X < minLength)
                    {
                        start = null;
                        continue;
                    }

                    yield return new Line(start.Value, new Point(x, y));
                    start = null;
                }

                start ??= new Point(x, y);
            }
        }
    }

    /// <summary>
    /// Same scan as GetHorizontalLines, turned to columns, with a shorter minimum length of 20 and
    /// an exclusive bottom end.
    /// </summary>
    private static IEnumerable<Line> GetVerticalLines(
        IReadOnlyDictionary<int, ISet<int>> pixelsByX,
        Size imageSize,
        int minLength = 20)
    {
        for (var x = 0; x < imageSize.Width; x++)
        {
            if (!pixelsByX.TryGetValue(x, out var pixelsByY))
            {
                continue;
            }

            Point? start = null;
            for (var y = 0; y <= imageSize.Height; y++)
            {
                if (y == imageSize.Height || !pixelsByY.Contains(y))
                {
                    if (!start.HasValue)
                    {
                        continue;
                    }

                    if (y - start.Value.Y < minLength)
                    {
                        start = null;
                        continue;
                    }

                    yield return new Line(start.Value, new Point(x, y));
                    start = null;
                }

                start ??= new Point(x, y);
            }
        }
    }

    /// <summary>
    /// Both axes must lie within Deviation. For example, (100,50) matches (129,80), but (131,50)
    /// does not.
    /// </summary>
    private static bool IsSamePoint(Point p1, Point p2) =>
        Math.Abs(p1.X - p2.X) <= Deviation && Math.Abs(p1.Y - p2.Y) <= Deviation;
}
