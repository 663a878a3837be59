using System.Activities;
using System.Activities.Hosting;
using System.Collections.Generic;

namespace UiPath.Core.Activities.Utilities
{
    /// <summary>
    /// A simple helper to synchronously and asynchronously resume a bookmark
    /// </summary>
    internal sealed class BookmarkResumptionHelper : IWorkflowInstanceExtension
    {
        /// <summary>
        /// The workflow runtime sets this through SetInstance. Resuming before that throws
        /// NullReferenceException.
        /// </summary>
        private WorkflowInstanceProxy _instance;

        /// <summary>
        /// Resumes the bookmark synchronously
        /// </summary>
        /// <param name="bookmark">The bookmark to un-bookmark</param>
        /// <param name="value">The value to pass to the bookmark</param>
        internal void ResumeBookmark(Bookmark bookmark, object value)
        {
            // Blocks until the resumption finishes. Errors surface through EndResumeBookmark, and
            // its result is discarded.
            _instance.EndResumeBookmark(_instance.BeginResumeBookmark(bookmark, value, null, null));
        }

        /// <summary>
        /// Resumes the bookmark asynchronously
        /// </summary>
        /// <param name="bookmark">The bookmark to un-bookmark</param>
        /// <param name="value">The value to pass to the bookmark</param>
        internal void BeginResumeBookmark(Bookmark bookmark, object value)
        {
            // Returns at once with no callback, so the caller gets no outcome.
            _instance.BeginResumeBookmark(bookmark, value, null, null);
        }

        #region IWorkflowInstanceExtension Members

        IEnumerable<object> IWorkflowInstanceExtension.GetAdditionalExtensions()
        {
            // This extension asks the runtime for no further extensions.
            yield break;
        }

        void IWorkflowInstanceExtension.SetInstance(WorkflowInstanceProxy instance)
        {
            _instance = instance;
        }
        #endregion
    }
}
