namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// Base of the engines that send the image to a hosted service.
    /// </summary>
    public abstract class CloudEngine : BaseEngine
    {
    }
}
