/*
 * Image file formats offered by the digitizer: JPEG and TIFF.
 */
namespace UiPath.DocumentUnderstanding.Digitizer
{
    public enum DigitizerImageFormat
    {
        Jpg,
        Tiff
    }
}
