using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Office.Interop.Word;
using UiPath.CodedWorkflows;
using UiPath.Word;
using UiPath.Word.Activities.API;
using UiPath.Word.Windows.Utilities;
using Xunit;
using ComFake = Enterprise.Tests.P185.WordActivitiesTests.ComFake;
using Range = Microsoft.Office.Interop.Word.Range;
using Texts = UiPath.Word.Activities.Properties.UiPath_Word_Activities;

namespace Enterprise.Tests.P253
{
    /// <summary>
    /// The Word API of coded workflows: the "word" service that the registry hands the robot, its document file
    /// handle (which stops at the word-processing library's licence) and its Word document's path checks, and the
    /// operations on a Word document (over the recorded stand-in of Word's object model of part 185's tests).
    /// </summary>
    public class WordApiTests
    {
        [Fact]
        public void Registry_HandsTheRobotTheWordService()
        {
            var attribute = typeof(IWordService).Assembly.GetCustomAttribute<CodedWorkflowsServiceRegistryAttribute>();
            var registry = (ICodedWorkflowsServiceRegistry)Activator.CreateInstance(attribute.RegistryType, nonPublic: true);
            var locator = new Locator();

            ((WordRegistry)registry).Register(locator, null);

            Assert.Equal(typeof(IWordService), registry.AutoImportedTypes["word"]);
            Assert.Contains("UiPath.Word.Activities.API.Models", registry.AutoImportedNamespaces);
            Assert.Equal((typeof(IWordService), typeof(WordService), CodeServiceRegistrationType.Transient), Assert.Single(locator.Registered));
        }

        [Fact]
        public void UseDocument_OpensTheFile_AndStopsAtTheLibrarysLicence()
        {
            var service = new WordService(null);
            var folder = Directory.CreateTempSubdirectory("p253-").FullName;
            try
            {
                Assert.IsType<WordException>(Record.Exception(() => service.UseDocument(Path.Combine(folder, "missing.docx"), createNew: false)));
                Assert.Contains("license key", Record.Exception(() => service.UseDocument(folder + "//new.docx")).Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UseWordDocument_ChecksThePathBeforeOpeningWord()
        {
            var service = new WordService(null);

            var empty = Assert.Throws<ArgumentException>(() => service.UseWordDocument(" "));
            Assert.Equal(string.Format(Texts.InvalidCharactersInPath_Exception, nameof(IWordService.UseWordDocument)), empty.Message);
            var folder = Path.Combine(Path.GetTempPath(), "p253-" + Guid.NewGuid().ToString("N"), "report.docx");
            Assert.Equal(Texts.FolderDoesNotExist, Assert.Throws<DirectoryNotFoundException>(() => service.UseWordDocument(folder)).Message);
        }

        [Fact]
        public void AddHyperlink_GoesAtTheDocumentsStartByDefault_AndNeedsItsTexts()
        {
            var added = new List<object[]>();
            var hyperlinks = ComFake.Create<Hyperlinks>(f => f.Members["Add"] = a => { added.Add(a); return null; });
            var start = ComFake.Create<Range>(f => f.Values["Hyperlinks"] = hyperlinks);
            var ranges = new List<(object, object)>();
            var document = new WordDocument(new WordComWrapper(null), ComFake.Create<Document>(f =>
            {
                f.Values["Content"] = ComFake.Create<Range>(r => r.Values["Start"] = 0);
                f.Members["Range"] = a => { ranges.Add((a[0], a[1])); return start; };
            }), new WordArguments { AutoSave = false, CloseDocumentOnDispose = false });

            Assert.True(document.AddHyperlinkToDocument("site", "https://example.org"));

            Assert.Equal((0, 0), Assert.Single(ranges));
            var add = Assert.Single(added);
            Assert.Equal(("https://example.org", "site"), (add[1], add[4]));
            Assert.Throws<ArgumentException>(() => document.AddHyperlinkToDocument("", "https://example.org"));
            Assert.Throws<ArgumentException>(() => document.AddHyperlinkToDocument("site", "https://example.org", Position.After, ""));
        }

        private sealed class Locator : ICodedWorkflowsServiceLocator
        {
            public List<(Type, Type, CodeServiceRegistrationType)> Registered { get; } = new();

            public void RegisterType<TService, TImplementation>() where TImplementation : class, TService =>
                Registered.Add((typeof(TService), typeof(TImplementation), CodeServiceRegistrationType.Singleton));

            public void RegisterType<TService, TImplementation>(CodeServiceRegistrationType registrationType) where TImplementation : class, TService =>
                Registered.Add((typeof(TService), typeof(TImplementation), registrationType));
        }
    }
}
