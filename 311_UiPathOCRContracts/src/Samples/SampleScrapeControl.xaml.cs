/*
 * Sample scrape settings control that sets itself as DataContext, so XAML bindings resolve against
 * SampleInput.
 */
using UiPath.OCR.Contracts.Scrape;
using System.Windows.Controls;

namespace UiPath.OCR.Contracts.Samples;

internal partial class SampleScrapeControl : ScrapeControlBase
{
    public string SampleInput { get; set; }

    public SampleScrapeControl()
    {
        InitializeComponent();
        DataContext = this;
    }
}
