namespace UiPath.TorvaVio.ImageProcessing
{
    /// <summary>
    /// Tracing of the image-processing steps. The checkbox detectors import it, and call none of
    /// its members yet.
    /// </summary>
    internal static class TracingHelper
    {
    }
}
