using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Word;
using UiPath.Word;
using UiPath.Word.Activities;
using UiPath.Word.Enums;
using UiPath.Word.Windows.Utilities;
using Xunit;
using Range = Microsoft.Office.Interop.Word.Range;
using Texts = UiPath.Word.Activities.Properties.UiPath_Word_Activities;

namespace Enterprise.Tests.P185
{
    /// <summary>
    /// The Word activities' jobs that run without Word or the workflow runtime: their design-time validation,
    /// their run-time argument checks, and their calls on the Word document (over a recorded stand-in of Word's
    /// object model); the .docx file activities stop at the word-processing library's licence.
    /// </summary>
    public class WordActivitiesTests
    {
        private static List<ValidationError> Validate(Activity activity) => ActivityValidationServices.Validate(activity).Errors.ToList();

        private static List<string> Messages(Activity activity) => Validate(activity).Select(e => e.Message).ToList();

        [Fact]
        public void UseWordFile_ValidatesLabelWebAddressAndPath()
        {
            Assert.Empty(Validate(new WordApplicationScope { FilePath = "report.docx" }));

            Assert.Contains(Texts.ValidationError_SensitivityLabelIsRequired,
                Messages(new WordApplicationScope { FilePath = "report.docx", SensitivityOperation = WordLabelOperation.Add }));
            Assert.Empty(Validate(new WordApplicationScope { FilePath = "report.docx", SensitivityOperation = WordLabelOperation.Add, SensitivityLabel = new InArgument<object>("label-id") }));

            var web = Validate(new WordApplicationScope { FilePath = "https://contoso.sharepoint.com/sites/team/report.docx" });
            Assert.True(Assert.Single(web, e => e.Message == Texts.CreateNewNotSupportedWithURLs).IsWarning);
            Assert.Empty(Validate(new WordApplicationScope { FilePath = "https://contoso.sharepoint.com/sites/team/report.docx", CreateNewFile = false }));

            Assert.Contains(Texts.InvalidCharactersInPath_Exception, Messages(new WordApplicationScope { FilePath = "rep\0ort.docx" }));
        }

        [Fact]
        public void PositionalInsert_DesignTimeRules()
        {
            WordAddImage Image() => new WordAddImage { ImagePath = "logo.png" };

            Assert.Empty(Validate(Image()));
            Assert.Contains(Texts.ValidationError_InsertOnlyOneSearchObject, Messages(WithPosition(Image(), a => { a.Text = "x"; a.Bookmark = "b"; a.Position = Position.After; })));
            Assert.Contains(Texts.InvalidOccurrenceOptionsException, Messages(WithPosition(Image(), a => a.Occurrence = Occurrence.Last)));
            Assert.Contains(Texts.InvalidPositionOptionsException, Messages(WithPosition(Image(), a => a.Text = "Total")));
            Assert.Contains(Texts.OccurrenceIndexMissingException, Messages(WithPosition(Image(), a => { a.Text = "Total"; a.Position = Position.After; a.Occurrence = Occurrence.ByIndex; })));
            Assert.Empty(Validate(WithPosition(Image(), a => { a.Text = "Total"; a.Position = Position.After; a.Occurrence = Occurrence.ByIndex; a.OccurrenceIndex = 2; })));

            // With no target, a position next to one names the target that is missing.
            Assert.Equal(new[] { Texts.BookmarkToSearchFor_NullException }, Messages(WithPosition(Image(), a => { a.Position = Position.After; a.InsertRelativeTo = InsertRelativeType.Bookmark; })));
            Assert.Equal(new[] { Texts.TextToSearchFor_NullException }, Messages(WithPosition(Image(), a => { a.Position = Position.Before; a.InsertRelativeTo = InsertRelativeType.Text; })));
            Assert.Equal(new[] { Texts.InvalidPositionOptionsException }, Messages(WithPosition(Image(), a => a.Position = Position.Replace)));

            // The data table insert has no position of its own by default: the start of the file.
            Assert.Empty(Validate(new WordInsertDataTable { DataTable = new InArgument<System.Data.DataTable>(new System.Data.DataTable()) }));
        }

        private static T WithPosition<T>(T activity, Action<T> set) where T : PositionalWordActivity
        {
            set(activity);
            return activity;
        }

        [Fact]
        public void Activities_ShowTheirLocalizedNames()
        {
            static string DisplayName(Type activity) => System.ComponentModel.TypeDescriptor.GetAttributes(activity).OfType<System.ComponentModel.DisplayNameAttribute>().Single().DisplayName;

            Assert.Equal("Save as", DisplayName(typeof(WordSaveAs)));
            Assert.Equal("Replace text", DisplayName(typeof(WordReplaceText)));
        }

        [Fact]
        public void PositionalInsert_RunTimeChecks()
        {
            PositionalWordActivity.CheckParams("Total", null, Occurrence.ByIndex, Position.After, 1);
            PositionalWordActivity.CheckParams(null, null, Occurrence.First, Position.EndOfFile, null);

            Assert.Throws<ArgumentNullException>(() => PositionalWordActivity.CheckParams("   ", null, Occurrence.First, Position.After, null));
            Assert.Throws<ArgumentNullException>(() => PositionalWordActivity.CheckParams(null, " ", Occurrence.First, Position.After, null));
            Assert.Throws<System.ComponentModel.InvalidEnumArgumentException>(() => PositionalWordActivity.CheckParams(null, null, Occurrence.IncludeAll, Position.EndOfFile, null));
            Assert.Throws<System.ComponentModel.InvalidEnumArgumentException>(() => PositionalWordActivity.CheckParams(null, null, Occurrence.First, Position.After, null));
            Assert.Throws<ArgumentException>(() => PositionalWordActivity.CheckParams("Total", null, Occurrence.ByIndex, Position.After, 0));
            Assert.Throws<ArgumentException>(() => PositionalWordActivity.CheckParams(new string('a', 257), null, Occurrence.First, Position.After, null));
            PositionalWordActivity.CheckParams(new string('a', 256), new string('b', 40), Occurrence.First, Position.After, null);
            Assert.Throws<ArgumentException>(() => PositionalWordActivity.CheckParams(null, new string('b', 41), Occurrence.First, Position.After, null));
        }

        [Fact]
        public void SaveAsAndExportToPdf_ResolveThePath_AndKeepExistingFiles()
        {
            var folder = Directory.CreateTempSubdirectory("p185-").FullName;
            try
            {
                var report = Path.Combine(folder, "report");
                Assert.Equal(report + ".docm", WordSaveAs.CheckParamsAndSetFilePath(report, WordSaveAsType.MacroEnabledDocument, false));
                Assert.Equal(report + ".DOCM", WordSaveAs.CheckParamsAndSetFilePath(report + ".DOCM", WordSaveAsType.MacroEnabledDocument, false));

                File.WriteAllText(report + ".docm", "");
                var exists = Assert.Throws<ArgumentException>(() => WordSaveAs.CheckParamsAndSetFilePath(report, WordSaveAsType.MacroEnabledDocument, false));
                Assert.Contains(report + ".docm", exists.Message);
                Assert.Equal(report + ".docm", WordSaveAs.CheckParamsAndSetFilePath(report, WordSaveAsType.MacroEnabledDocument, true));

                Assert.Equal(Texts.WordSaveas_NoFilePathGivenException, Assert.Throws<ArgumentException>(() => WordSaveAs.CheckParamsAndSetFilePath("", WordSaveAsType.Doc, true)).Message);
                Assert.Equal(Texts.WordSaveAs_DirectoryDoesnotexistException,
                    Assert.Throws<DirectoryNotFoundException>(() => WordSaveAs.CheckParamsAndSetFilePath(Path.Combine(folder, "missing", "report"), WordSaveAsType.Doc, true)).Message);
                Assert.Equal(Texts.InvalidCharactersInPath_Exception, Assert.Throws<ArgumentException>(() => WordSaveAs.CheckParamsAndSetFilePath("rep\0ort", WordSaveAsType.Doc, true)).Message);

                var pdf = Path.Combine(folder, "report.pdf");
                Assert.Equal(pdf, WordExportToPdf.CheckParamsAndSetFilePath(pdf, false));
                File.WriteAllText(pdf, "");
                Assert.Throws<ArgumentException>(() => WordExportToPdf.CheckParamsAndSetFilePath(pdf, false));
                Assert.Equal(pdf, WordExportToPdf.CheckParamsAndSetFilePath(pdf, true));

                Assert.Contains(Texts.InvalidCharactersInPath_Exception, Messages(new WordSaveAs { FilePath = "rep\0ort" }));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void HyperlinkAndPaste_NeedSearchTextRelativeToText_AndRejectUnknownTargets()
        {
            Assert.Contains(Texts.TextToSearchFor_NullException, Messages(new WordInsertHyperlink
            {
                TextToDisplay = "site", Address = "https://example.org", InsertRelativeTo = InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToText
            }));
            Assert.Empty(Validate(new WordInsertHyperlink { TextToDisplay = "site", Address = "https://example.org" }));
            Assert.Contains(Texts.TextToSearchFor_NullException, Messages(new WordPasteFromClipboard { PasteRelativeTo = PasteRelativeToType.PasteFromClipboardRelativeToText }));
            Assert.Empty(Validate(new WordPasteFromClipboard()));

            WordInsertHyperlink.CheckParams(null, "site", "https://example.org", InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToDocument);
            var noSearch = Assert.Throws<ArgumentException>(() => WordInsertHyperlink.CheckParams("", "site", "https://example.org", InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToText));
            Assert.Equal(Texts.WordInsertHyperlink_TextToSearchFor_DisplayName, noSearch.ParamName);
            Assert.Equal(Texts.WordInsertHyperlink_TextToDisplay_DisplayName, Assert.Throws<ArgumentException>(() => WordInsertHyperlink.CheckParams(null, "", "x", default)).ParamName);
            Assert.Equal(Texts.WordInsertHyperlink_Address_DisplayName, Assert.Throws<ArgumentException>(() => WordInsertHyperlink.CheckParams(null, "site", null, default)).ParamName);

            Assert.Throws<WordException>(() => WordInsertHyperlink.InsertHyperlinkInternal(null, (InsertHyperlinkRelativeToType)9, Position.After, "site", "https://example.org", null));
            Assert.Throws<WordException>(() => WordPasteFromClipboard.PasteFromClipboardInternal(null, (PasteRelativeToType)9, Position.After, PasteOptionType.PasteFormatting, null));
        }

        [Fact]
        public void ReplaceText_ChecksItsArguments()
        {
            WordReplaceText.CheckParams("", "");
            WordReplaceText.CheckParams(new string('a', 255), new string('b', 255));
            Assert.Throws<ArgumentException>(() => WordReplaceText.CheckParams(null, "x"));
            Assert.Throws<ArgumentException>(() => WordReplaceText.CheckParams("x", null));
            Assert.Throws<ArgumentException>(() => WordReplaceText.CheckParams(new string('a', 256), "x"));
            Assert.Throws<ArgumentException>(() => WordReplaceText.CheckParams("x", new string('b', 256)));
        }

        [Fact]
        public void SetBookmarkContent_WritesTheText_AndKeepsTheBookmark()
        {
            var range = ComFake.Create<Range>();
            var bookmark = ComFake.Create<Bookmark>(f => f.Values["Range"] = range);
            var added = new List<object[]>();
            var bookmarks = ComFake.Create<Bookmarks>(f =>
            {
                f.Members["Exists"] = a => (string)a[0] == "Total";
                f.Members["get_Item"] = a => bookmark;
                f.Members["Add"] = a => { added.Add(a); return bookmark; };
            });
            var document = OpenDocument(f => f.Values["Bookmarks"] = bookmarks);

            WordSetBookmarkContent.WriteBookmarkInternal(document, "Total", "42");

            Assert.Equal("42", range.Text);
            var add = Assert.Single(added);
            Assert.Equal("Total", add[0]);
            Assert.Same(range, add[1]);

            var unknown = Assert.Throws<WordException>(() => WordSetBookmarkContent.WriteBookmarkInternal(document, "Missing", "42"));
            Assert.Contains("Missing", unknown.Message);
        }

        [Fact]
        public void ReplacePicture_SwapsTheFirstMatchingPicture_AndFailsWhenNoneMatches()
        {
            var deleted = new List<string>();
            InlineShape Shape(string altText, Range at) => ComFake.Create<InlineShape>(f =>
            {
                f.Values["AlternativeText"] = altText;
                f.Values["Range"] = at;
                f.Members["Delete"] = a => { deleted.Add(altText); return null; };
            });
            var chartRange = ComFake.Create<Range>();
            var logoRange = ComFake.Create<Range>();
            var shapes = new List<InlineShape> { Shape("Sales chart", chartRange), Shape("Company logo 2023", logoRange), Shape("Company logo small", null) };
            var addedAt = new List<object[]>();
            var inlineShapes = ComFake.Create<InlineShapes>(f =>
            {
                f.Members["get_Count"] = a => shapes.Count;
                f.Members["get_Item"] = a => shapes[(int)a[0] - 1];
                f.Members["AddPicture"] = a =>
                {
                    addedAt.Add(a);
                    return ComFake.Create<InlineShape>();
                };
            });
            var document = OpenDocument(f => f.Values["InlineShapes"] = inlineShapes);

            WordReplacePicture.ReplacePictureInternal(document, "company logo*", "logo-2024.png");

            Assert.Equal(new[] { "Company logo 2023" }, deleted);
            var add = Assert.Single(addedAt);
            Assert.Equal(Path.GetFullPath("logo-2024.png"), add[0]);
            Assert.Same(logoRange, add[3]);

            Assert.Throws<ArgumentException>(() => WordReplacePicture.ReplacePictureInternal(document, "signature", "sign.png"));
        }

        [Fact]
        public void DocumentReadText_OpensTheFile_AndStopsAtTheLibrarysLicence()
        {
            var path = Path.Combine(Path.GetTempPath(), "p185-" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.IsType<WordException>(ReadText(path));

            File.WriteAllBytes(path, Array.Empty<byte>());
            try
            {
                Assert.Contains("license key", ReadText(path).Message);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static Exception ReadText(string path)
        {
            var activity = new ReadTextProbe { FilePath = path, PathResource = new InArgument<UiPath.Platform.ResourceHandling.IResource>() };
            var context = new AsyncCodeActivityContext();
            var result = activity.Begin(context);
            ((System.Threading.Tasks.Task)result).ContinueWith(_ => { }).Wait(TimeSpan.FromSeconds(30));
            var error = Assert.IsType<AggregateException>(Record.Exception(() => activity.End(context, result)));
            return error.InnerException;
        }

        private sealed class ReadTextProbe : DocumentReadText
        {
            public IAsyncResult Begin(AsyncCodeActivityContext context) => BeginExecute(context, null, null);
            public void End(AsyncCodeActivityContext context, IAsyncResult result) => EndExecute(context, result);
        }

        private static WordDocument OpenDocument(Action<ComFake> setup)
            => new WordDocument(new WordComWrapper(null), ComFake.Create<Document>(setup), new WordArguments { AutoSave = false, CloseDocumentOnDispose = false });

        /// <summary>
        /// One object of Word's object model: properties keep what is set on them, and the members a test names
        /// answer as it says.
        /// </summary>
        public class ComFake : DispatchProxy
        {
            public Dictionary<string, Func<object[], object>> Members { get; } = new();
            public Dictionary<string, object> Values { get; } = new();

            public static T Create<T>(Action<ComFake> setup = null) where T : class
            {
                var proxy = Create<T, ComFake>();
                setup?.Invoke((ComFake)(object)proxy);
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (Members.TryGetValue(targetMethod.Name, out var member))
                    return member(args);
                if (targetMethod.Name.StartsWith("get_") && Values.TryGetValue(targetMethod.Name[4..], out var value))
                    return value;
                if (targetMethod.Name.StartsWith("set_"))
                {
                    Values[targetMethod.Name[4..]] = args[^1];
                    return null;
                }
                throw new NotSupportedException(targetMethod.Name);
            }
        }
    }
}
