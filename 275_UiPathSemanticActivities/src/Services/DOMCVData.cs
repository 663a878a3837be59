/*
 * A plain data holder for one image region: its bounds, the image and a CV analysis image as
 * Base64 strings, and the CV elements and tables found in it.
 */
using System;
using System.Drawing;
using System.Text.Json;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Models.CV;

namespace UiPath.Semantic.Activities.Services;

internal class DOMCVData
{
    public Rectangle ImageArea { get; set; }

    public string ImageBase64 { get; set; }

    public string CVAnalysisImageBase64 { get; set; }

    /// <summary>
    /// Elements and Tables start as empty arrays rather than null, so a fresh instance can be
    /// iterated before any results are assigned.
    /// </summary>
    public CvElementData[] Elements { get; set; } = Array.Empty<CvElementData>();

    public CvTableData[] Tables { get; set; } = Array.Empty<CvTableData>();
}
