/*
 * An array of image strings plus a settable index into it.
 */
namespace UiPath.ClipboardAI.Models.Contracts;
internal interface IImagesSource
{
    string[] Images { get; }

    int Index { get; set; }
}
