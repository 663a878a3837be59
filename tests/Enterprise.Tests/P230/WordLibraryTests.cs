using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using UiPath.Shared.Text;
using UiPath.Word;
using UiPath.Word.Utilities;
using Xunit;

namespace Enterprise.Tests.P230
{
    /// <summary>
    /// The Word library's jobs that run without Word: .docx files (which stop at the word-processing library's
    /// licence), save formats, paths, retries of busy COM calls and wildcard text matching.
    /// </summary>
    public class WordLibraryTests
    {
        [Fact]
        public void FileDocument_StopsAtTheLibrarysLicence()
        {
            var path = Path.Combine(Path.GetTempPath(), "p230-" + Guid.NewGuid().ToString("N") + ".docx");

            var error = Assert.Throws<InvalidOperationException>(() => new FileDocument(path));

            Assert.Contains("license key", error.Message);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void SaveFormats_FollowTheTypeOrTheExtension()
        {
            Assert.Equal("docm", WordSaveAsType.MacroEnabledDocument.GetExtension());
            Assert.Equal(WdSaveFormat.wdFormatRTF, WordSaveAsType.RichText.GetWdSaveFormat());
            Assert.Equal(WdSaveFormat.wdFormatXMLDocumentMacroEnabled, WordSaveAsTypeExtensions.GetWdSaveFormatFromExtension("/tmp/Report.DOCM"));
            Assert.Equal(WdSaveFormat.wdFormatDocumentDefault, WordSaveAsTypeExtensions.GetWdSaveFormatFromExtension("/tmp/report.odt"));
        }

        [Fact]
        public void GetUsablePath_CompletesLocalPaths_AndCleansSharingLinks()
        {
            Assert.Equal(Path.GetFullPath("report") + ".docx", "report".GetUsablePath());
            Assert.Equal("https://contoso.sharepoint.com/sites/team/Shared Documents/Report.docx",
                "https://contoso.sharepoint.com/:w:/r/sites/team/Shared%20Documents/Report.docx?d=w1&web=1".GetUsablePath());

            var error = Assert.Throws<WordException>(() => "ftp://contoso/report.docx".GetUsablePath());
            Assert.Contains("ftp://contoso/report.docx", error.Message);
        }

        [Fact]
        public void ExecuteWithRetry_RetriesOnlyWhileWordIsBusy()
        {
            var calls = 0;
            using (ComUtils.ExecuteWithRetry(() =>
            {
                if (++calls < 3)
                    throw new COMException("busy", ComUtils.RpcEServerCallRetryLater);
                return "done";
            }, out var result, delay: 1))
            {
                Assert.Equal("done", result);
            }
            Assert.Equal(3, calls);

            calls = 0;
            Assert.Throws<COMException>(() => ComUtils.ExecuteWithRetry<string>(() =>
            {
                calls++;
                throw new COMException("busy", ComUtils.RpcEServerCallRetryLater);
            }, out _, noOfRetries: 2, delay: 1));
            Assert.Equal(3, calls);

            calls = 0;
            Assert.Throws<COMException>(() => ComUtils.ExecuteWithRetry<string>(() =>
            {
                calls++;
                throw new COMException("gone", unchecked((int)0x800706BA));
            }, out _, delay: 1));
            Assert.Equal(1, calls);
        }

        [Theory]
        [InlineData("Invoice *", "invoice 2024", true)]
        [InlineData("Invoice ?", "Invoice 12", false)]
        [InlineData("*total*", "Grand Total:", true)]
        [InlineData("", "", true)]
        [InlineData("", "text", false)]
        [InlineData("line1\nline2", "line1\r\nline2", true)]
        public void IsWildcardMatch_FollowsStarAndQuestionMark(string pattern, string text, bool expected)
        {
            Assert.Equal(expected, TextMatcher.IsWildcardMatch(pattern, text));
        }

        [Fact]
        public void IsWildcardMatch_CaseSensitiveWhenAsked()
        {
            Assert.False(TextMatcher.IsWildcardMatch("Invoice*", "invoice 1", caseSensitive: true));
        }
    }
}
