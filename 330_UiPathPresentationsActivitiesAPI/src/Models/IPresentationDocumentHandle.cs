using System;

namespace UiPath.Presentations.Activities.API.Models
{
    /// <summary>
    /// A presentation file opened through the Open XML SDK, with no PowerPoint; disposing it closes the file.
    /// </summary>
    public interface IPresentationDocumentHandle : IDisposable
    {
    }
}
