using System;
using System.Activities.Hosting;
using System.Collections.Generic;
using System.Activities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Extension responsible for resuming multiple bookmarks
    /// </summary>
    sealed class BookmarkResumptionHelper : IWorkflowInstanceExtension
    {
        /// <summary>
        /// The runtime sets this through SetInstance when the extension is attached; both resume
        /// methods need it.
        /// </summary>
        private WorkflowInstanceProxy instance;

        /// <summary>
        /// Resumes a Bookmark by creating a IAsyncResult and ending it immediately.
        /// </summary>
        public void ResumeBookmark(Bookmark bookmark, object value)
        {
            // EndResumeBookmark blocks the caller until the resumption completes and rethrows its
            // errors.
            instance.EndResumeBookmark(
                instance.BeginResumeBookmark(bookmark, value, null, null));
        }

        public void BeginResumeBookmark(Bookmark bookmark, object value)
        {
            // No callback is given and the result is never ended, so the caller does not see the
            // outcome.
            instance.BeginResumeBookmark(bookmark, value, null, null);
        }

        #region IWorkflowInstanceExtension members
        /// <summary>
        /// Returns an enumerator for the set of additional extensions to be added, if any.
        /// </summary>
        IEnumerable<object> IWorkflowInstanceExtension.GetAdditionalExtensions()
        {
            // This extension needs no other extensions.
            yield break;
        }

        void IWorkflowInstanceExtension.SetInstance(WorkflowInstanceProxy instance)
        {
            this.instance = instance;
        }
        #endregion
    }
}
