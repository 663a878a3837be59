namespace UiPath.DocumentUnderstanding.Digitizer.Utils
{
    /// <summary>
    /// Resolutions a page is drawn at; the values are dots per inch.
    /// </summary>
    public enum ImageDpi
    {
        Low = 96,
        Medium = 150,
        High = 300
    }
}
