/*
 * Pairs a page's pending task with a flag telling whether the page needs OCR. The one-argument
 * constructor sets the flag to false.
 */
using System.Threading.Tasks;

namespace UiPath.TorvaVio.Digitization.Tokenization.Raw
{
    internal class PageTask<T>
    {
        public PageTask(Task<T> task)
            : this(task, false)
        {
        }

        public PageTask(Task<T> task, bool needsOcr)
        {
            this.Task = task;
            this.NeedsOcr = needsOcr;
        }

        public Task<T> Task { get; }

        public bool NeedsOcr { get; }
    }
}
