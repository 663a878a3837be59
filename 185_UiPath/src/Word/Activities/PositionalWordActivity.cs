/*
 * Base for activities that insert an object into a Word document at a position relative to a
 * search text, a bookmark, or the start or end of the file. At design time, CacheMetadata checks
 * which combinations of the Text and Bookmark arguments, Occurrence and Position are allowed. At
 * run time, Execute reads the values, repeats those checks in CheckParams together with value
 * rules, and then runs the insertion on a background task against the inherited Document. Text
 * takes precedence over Bookmark when the insertion path is chosen.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Word.Utilities;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities
{
    public abstract class PositionalWordActivity : WordInteropActivity
    {
        [LocalizedCategory("InsertOptions")]
        [LocalizedDisplayName("TextDisplayName")]
        public InArgument<string> Text { get; set; }

        [LocalizedCategory("InsertOptions")]
        [LocalizedDisplayName("BookmarkDisplayName")]
        public InArgument<string> Bookmark { get; set; }

        [LocalizedCategory("InsertOptions")]
        [LocalizedDisplayName("OccurrenceIndexDisplayName")]
        public InArgument<int?> OccurrenceIndex { get; set; }

        [LocalizedCategory("InsertOptions")]
        [LocalizedDisplayName("OccurrenceDisplayName")]
        [DefaultValue(Occurrence.First)]
        public Occurrence Occurrence { get; set; }

        [LocalizedCategory("InsertOptions")]
        [LocalizedDisplayName("PositionDisplayName")]
        public virtual Position Position { get; set; } = Position.EndOfFile;

        [Browsable(false)]
        public InsertRelativeType InsertRelativeTo { get; set; }

        protected PositionalWordActivity()
        { }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            // These checks look at whether the arguments are bound, not at their values, because
            // no runtime context exists here.
            if (Text != null && Bookmark != null)
            {
                metadata.AddValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.ValidationError_InsertOnlyOneSearchObject);
            }

            // Only a text search may use IncludeAll, Last or ByIndex; without Text these are
            // rejected.
            if (Text == null)
            {
                if (Occurrence == Occurrence.IncludeAll || Occurrence == Occurrence.Last || Occurrence == Occurrence.ByIndex)
                {
                    metadata.AddValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidOccurrenceOptionsException);
                }
            }

            // An anchored insert needs a relative position. BeginOfFile and EndOfFile are valid
            // only when neither Text nor Bookmark is set.
            if (Text != null || Bookmark != null)
            {
                if (Position == Position.BeginOfFile || Position == Position.EndOfFile)
                {
                    metadata.AddValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidPositionOptionsException);
                }
            }

            // Neither anchor is set but the position is relative, so the error message names the
            // missing anchor according to InsertRelativeTo.
            if (Text == null && Bookmark == null && Position != Position.BeginOfFile && Position != Position.EndOfFile) //invalid insert options
            {
                switch (InsertRelativeTo)
                {
                    case InsertRelativeType.Bookmark:
                        metadata.AddValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.BookmarkToSearchFor_NullException);
                        break;
                    case InsertRelativeType.Text:
                        metadata.AddValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.TextToSearchFor_NullException);
                        break;
                    default:
                        metadata.AddValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidPositionOptionsException);
                        break;
                }
            }
            // Only checks that an index argument exists. Whether it is at least 1 is checked at
            // run time in CheckParams.
            if (OccurrenceIndex == null && Occurrence == Occurrence.ByIndex)
            {
                metadata.AddValidationError(UiPath.Word.Activities.Properties.UiPath_Word_Activities.OccurrenceIndexMissingException);
            }

            base.CacheMetadata(metadata);
        }

        protected Task<object> Execute(AsyncCodeActivityContext context, object obj)
        {
            var text = Text.Get(context);
            var bookmark = Bookmark.Get(context);
            var index = OccurrenceIndex.Get(context);

            // Runs synchronously, so bad input faults the activity before any background work
            // touches the document.
            CheckParams(text, bookmark, Occurrence, Position, index);

            return TaskUtilities.StartNew(() =>
            {
                InsertObjectRelativeToInternal(Document, obj, text, bookmark, Occurrence, Position, index);
                return (object)true;
            });
        }

        internal static void CheckParams(string text, string bookmark, Occurrence occurrence, Position position, int? index)
        {
            // Rejects only whitespace-only text; null, empty and any text with a visible character
            // pass. For example, "  " throws, while "" and "a b" pass.
            if (!(string.IsNullOrEmpty(text) || !string.IsNullOrWhiteSpace(text)))
            {
                throw new ArgumentNullException(UiPath.Word.Activities.Properties.UiPath_Word_Activities.Text);
            }

            if (!(string.IsNullOrEmpty(bookmark) || !string.IsNullOrWhiteSpace(bookmark)))
            {
                throw new ArgumentNullException(UiPath.Word.Activities.Properties.UiPath_Word_Activities.Bookmark);
            }

            // Runtime copy of the design-time occurrence rule, applied to the values rather than
            // the bindings.
            if (text == null)
            {
                if (occurrence == Occurrence.IncludeAll || occurrence == Occurrence.Last || occurrence == Occurrence.ByIndex)
                {
                    throw new InvalidEnumArgumentException(UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidOccurrenceOptionsException);
                }
            }

            if (text == null && bookmark == null && position != Position.BeginOfFile && position != Position.EndOfFile) //invalid insert options
            {
                throw new InvalidEnumArgumentException(UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidPositionOptionsException);
            }
            // For ByIndex, a null, 0 or negative index throws, while 1 and above pass.
            if ((index == null || index < 1) && occurrence == Occurrence.ByIndex)
            {
                throw new ArgumentException(UiPath.Word.Activities.Properties.UiPath_Word_Activities.OccurrenceIndexInvalidException, UiPath.Word.Activities.Properties.UiPath_Word_Activities.OccurrenceIndexDisplayName);
            }
            // Length caps: text longer than 256 characters and bookmark names longer than 40
            // characters are rejected before Word is called.
            if (text?.Length > 256)
            {
                throw new ArgumentException(string.Format(UiPath.Word.Activities.Properties.UiPath_Word_Activities.TextParameterTooLongException, UiPath.Word.Activities.Properties.UiPath_Word_Activities.Text), UiPath.Word.Activities.Properties.UiPath_Word_Activities.Text);
            }
            if (bookmark?.Length > 40)
            {
                throw new ArgumentException(string.Format(UiPath.Word.Activities.Properties.UiPath_Word_Activities.BookmarkParameterTooLongException, UiPath.Word.Activities.Properties.UiPath_Word_Activities.Bookmark), UiPath.Word.Activities.Properties.UiPath_Word_Activities.Bookmark);

            }
        }

        internal static void InsertObjectRelativeToInternal(WordDocument wordDocument, object obj, string text, string bookmark, Occurrence occurrence, Position position, int? index)
        {
            // A non-null text always wins, even an empty one. Otherwise the bookmark call is used,
            // which is also the path for BeginOfFile and EndOfFile with a null bookmark. For
            // example, text null, bookmark null and EndOfFile lead to
            // InsertObjectRelativeToBookmark(obj, null, EndOfFile).
            if (text != null)
            {
                wordDocument.InsertObjectRelativeToText(obj, text, occurrence, position, index);
            }
            else
            {
                wordDocument.InsertObjectRelativeToBookmark(obj, bookmark, position);
            }
        }
    }
}
