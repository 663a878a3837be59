using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Makes the documents of one kind: new ones from the kind's templates, and the document of a file that is opened.
    /// </summary>
    public interface IDocumentFactory
    {
        string Id { get; }

        Task<IDocument> CreateNewAsync(IDocumentTemplate template);

        Task<IDocument> OpenAsync(string filePath);
    }

    /// <summary>
    /// A factory that can take what the file's reader already read (so the file is not read twice).
    /// </summary>
    public interface IReaderAware
    {
        bool CanUseReaderResult(object readResult);
    }

    /// <summary>
    /// An operation on an item (such as opening a project file) that failed, and why.
    /// </summary>
    public class OperationFailedArgs<T> : EventArgs
    {
        public OperationFailedArgs(T item, Exception exception = null)
        {
            Item = item;
            Exception = exception;
        }

        public T Item { get; }

        public Exception Exception { get; }
    }
}
