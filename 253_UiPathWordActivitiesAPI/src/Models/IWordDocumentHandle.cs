using System;

namespace UiPath.Word.Activities.API.Models
{
    /// <summary>
    /// A Word document file opened through the word-processing library, with no Word; disposing it closes the file.
    /// </summary>
    public interface IWordDocumentHandle : IDisposable
    {
    }
}
