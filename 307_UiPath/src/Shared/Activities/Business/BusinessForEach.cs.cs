/*
 * Provides a base for looping activities whose children can break out of or skip to the next
 * iteration. Execution resets the `Break` flag and publishes two non-blocking bookmarks in the
 * execution properties under the `IteratorKeys` names. Resuming either bookmark cancels the
 * running children; break also sets `Break`, which derived loops can read to stop. A resume value
 * that is itself a bookmark is resumed in turn, handing control back to whoever triggered it.
 */
using System.Activities;

using UiPath.Shared.Activities.Models;

namespace UiPath.Shared.Activities.Business {
    public abstract class BusinessForEach : NativeActivity {
        protected Variable<bool> Break { get; private set; } = new Variable<bool>();

        protected override bool CanInduceIdle => true;

        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);

            metadata.AddImplementationVariable(Break);
        }

        protected override void Execute(NativeActivityContext context) {
            // Reset on every run so that a break from a previous execution does not carry over.
            Break.Set(context, false);

            Bookmark breakBookmark = context.CreateBookmark(OnBreak, BookmarkOptions.NonBlocking);
            context.Properties.Add(IteratorKeys.BreakBookmark, breakBookmark);

            // `MultipleResume` lets continue fire on any number of iterations, while the break
            // bookmark is created without it.
            Bookmark continueBookmark = context.CreateBookmark(OnContinue, BookmarkOptions.NonBlocking | BookmarkOptions.MultipleResume);
            context.Properties.Add(IteratorKeys.ContinueBookmark, continueBookmark);
        }

        private void OnBreak( NativeActivityContext context, Bookmark bookmark, object value ) {
            context.CancelChildren();

            Break.Set(context, true);

            if (value is Bookmark resumeBookmark)
            {
                // The bookmark is resumed with itself as the payload.
                context.ResumeBookmark(resumeBookmark, value);
            }
        }

        private void OnContinue( NativeActivityContext context, Bookmark bookmark, object value ) {
            context.CancelChildren();
            if (value is Bookmark resumeBookmark)
            {
                context.ResumeBookmark(resumeBookmark, value);
            }
        }
    }
}
