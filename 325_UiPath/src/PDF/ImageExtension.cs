/*
 * Lists five image file formats: PNG, JPEG, TIFF, BMP and GIF.
 */
namespace UiPath.PDF
{
    public enum ImageExtension
    {
        PNG,
        JPEG,
        TIFF,
        BMP,
        GIF
    }
}
