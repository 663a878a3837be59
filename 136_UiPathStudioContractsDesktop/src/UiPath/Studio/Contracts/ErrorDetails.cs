using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>Where an error is: the activity that has it, its file, the error's text and caption, and its documentation page.</summary>
    public interface IGenericErrorDetails
    {
        ErrorActivityId ActivityId { get; }

        string FilePath { get; }

        string Content { get; }

        string ContentCaption { get; }

        string DocumentationLink { get; }
    }

    /// <summary>The details of a compile error in a code file, with its line.</summary>
    public interface ICodeErrorsDetails : IGenericErrorDetails
    {
        int Line { get; }
    }

    /// <summary>The id of the activity that an error is on (its IdRef in the workflow).</summary>
    public class ErrorActivityId
    {
        public ErrorActivityId(string idRef)
        {
            IdRef = idRef;
        }

        public string IdRef { get; }
    }

    public class GenericErrorDetails : IGenericErrorDetails
    {
        public GenericErrorDetails(ErrorActivityId activityId, string filePath, string content, string contentCaption, string documentationLink)
        {
            ActivityId = activityId;
            FilePath = filePath;
            Content = content;
            ContentCaption = contentCaption;
            DocumentationLink = documentationLink;
        }

        public ErrorActivityId ActivityId { get; }

        public string FilePath { get; }

        public string Content { get; }

        public string ContentCaption { get; }

        public string DocumentationLink { get; }
    }

    /// <summary>A compile error's place in a code file (one-based line, column) and its documentation page.</summary>
    public class CodeErrorsDetails : ICodeErrorsDetails
    {
        public CodeErrorsDetails(string filePath, int line, int column, string documentationLink)
        {
            FilePath = filePath;
            Line = line;
            Column = column;
            DocumentationLink = documentationLink;
        }

        public ErrorActivityId ActivityId => null;

        public string FilePath { get; }

        public string Content => null;

        public string ContentCaption => null;

        public string DocumentationLink { get; }

        public int Line { get; }

        public int Column { get; }
    }

    /// <summary>The file whose errors were removed.</summary>
    public class ErrorsRemovedEventArgs : EventArgs
    {
        public ErrorsRemovedEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }

    /// <summary>Opens the file of an error and selects where the error is.</summary>
    public interface IErrorNavigatorService
    {
        Task NavigateToErrorAsync(GenericErrorDetails errorDetails);
    }
}
