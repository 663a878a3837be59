/*
 * Supplies an image viewer with its parent element, its owner window and a settable images source.
 */
using System.Windows;

using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Models.Contracts;
internal interface IImageViewerSourceProvider
{
    FrameworkElement Parent { get; }

    IImagesSource ImagesSource { get; set; }

    IWindow Owner { get; }
}
