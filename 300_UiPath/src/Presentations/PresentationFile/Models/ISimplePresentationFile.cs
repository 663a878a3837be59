/*
 * Disposable presentation file contract that exposes the file's named items.
 */
using System;

namespace UiPath.Presentations.PresentationFile.Models
{
    public interface ISimplePresentationFile : IDisposable
    {
        IPresentationNamedItems NamedItems { get; }
    }
}
