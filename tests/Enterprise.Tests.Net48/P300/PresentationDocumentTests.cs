using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using UiPath.Presentations;
using UiPath.Presentations.PresentationFile;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Presentations.PresentationFile.OpenXml;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Enterprise.Tests.P300
{
    /// <summary>
    /// The presentation-file jobs that run without the application: editing a .pptx through the Open XML SDK, and the
    /// design-time named items of a file.
    /// </summary>
    public class PresentationDocumentTests
    {
        [Fact]
        public void AddTextToShape_IsSavedToTheFile()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using (var document = new PptOpenXmlDocument(path))
                {
                    document.GetSlideByPosition(1).AddTextToShape("Title 1", "Quarterly results", clearExisting: true);
                    document.SaveChages();
                }

                using (var document = new PptOpenXmlDocument(path))
                {
                    Assert.Equal("Quarterly results", document.GetSlideByPosition(1).GetTextFromShape("Title 1"));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SlideTable_WithEmptyCells_IsReadWithEmptyValues()
        {
            A.TableCell Cell(string text) => new A.TableCell(new A.TextBody(new A.BodyProperties(),
                new A.Paragraph(text == null ? new A.EndParagraphRunProperties() : (OpenXmlElement)new A.Run(new A.Text(text)))));
            var table = new PptOpenXmlTable(new A.Table(new A.TableProperties { FirstRow = true },
                new A.TableRow(Cell("Name"), Cell(null)), new A.TableRow(Cell("Jo"), Cell(null)))).GetDataTable();

            Assert.Equal(new[] { "Name", "Column1" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "Jo", "" }, table.Rows[0].ItemArray);
        }

        [Fact]
        public void ReplaceTextInPresentation_CountsTheReplacements()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using var document = new PptOpenXmlDocument(path);

                Assert.Equal(1, document.ReplaceTextInPresentation("world", "Team", matchCase: false, wholeWordsOnly: true, replaceAll: true));
                Assert.Equal(0, document.ReplaceTextInPresentation("world", "Team", matchCase: true, wholeWordsOnly: true, replaceAll: true));
                Assert.Equal("Hello Team", document.GetSlideByPosition(1).GetTextFromShape("Title 1"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void InsertAndDeleteSlide_FollowTheLayoutAndPosition()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using var document = new PptOpenXmlDocument(path);

                var inserted = document.InsertSlide(null, "(default)", "Blank");
                Assert.Equal(2, document.CountSlides());
                Assert.Equal(2, inserted.SlidePosition);
                Assert.Equal("Office Theme\\Blank", inserted.GetLayoutName());

                document.DeleteSlide(0); // counted from 0 here
                Assert.Equal(1, document.CountSlides());
                Assert.Equal("Office Theme\\Blank", document.GetSlideByPosition(1).GetLayoutName());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void BringToFrontAndSendToBack_DrawTheShapeLastOrFirstAfterTheGroupProperties()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using (var package = PresentationDocument.Open(path, true))
                {
                    var tree = package.PresentationPart.SlideParts.Single().Slide.CommonSlideData.ShapeTree;
                    var box = (P.Shape)tree.GetFirstChild<P.Shape>().CloneNode(true);
                    box.NonVisualShapeProperties.NonVisualDrawingProperties.Name = "Box 2";
                    tree.Append(box);
                }

                using var document = new PptOpenXmlDocument(path);
                var slide = document.GetSlideByPosition(1);

                slide.BringToFront("Title 1");
                Assert.Equal(new[] { 2, 3 }, new[] { slide.GetElementZIndex("Box 2"), slide.GetElementZIndex("Title 1") });
                slide.SendToBack("Title 1");
                Assert.Equal(new[] { 2, 3 }, new[] { slide.GetElementZIndex("Title 1"), slide.GetElementZIndex("Box 2") });
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingLayoutOrShape_IsReportedWithItsName()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using var document = new PptOpenXmlDocument(path);

                var layoutError = Assert.Throws<PptOpenXmlException>(() => document.InsertSlide(null, null, "Two Content"));
                Assert.Contains("Two Content", layoutError.Message);
                Assert.ThrowsAny<System.Exception>(() => document.GetSlideByPosition(1).GetTextFromShape("Subtitle 2"));
                Assert.Equal(1, document.CountSlides());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DesignTimeFile_ListsTheNamedItemsOfALocalFile()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using var file = SimplePresentationFileFactory.Create(new SimplePresentationFileOptions { FilePath = path }, DesignTimeProcessManager.Instance);

                Assert.Equal(path, file.FilePath);
                var shape = Assert.Single(file.NamedItems.GetShapesNamedItems(1));
                Assert.Equal("Title 1", shape.Name);
                Assert.Equal(PresentationNamedItemType.Shape, shape.ItemType);
                Assert.Equal(new[] { "Blank", "Title Slide" }, file.NamedItems.GetLayoutsNamedItems().Select(x => x.Name).OrderBy(x => x));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DesignTimeFile_ThatIsMalformed_LeavesTheFileClosed()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using (var package = PresentationDocument.Open(path, true))
                {
                    // The slide entry points at the master instead of a slide.
                    package.PresentationPart.Presentation.SlideIdList.GetFirstChild<P.SlideId>().RelationshipId = "rId1";
                }

                Assert.Throws<System.ArgumentException>(() => new OpenXmlPresentationFile(path));

                using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DesignTimeFile_RefusesMissingAndUnsupportedFiles()
        {
            var missing = Path.Combine(Path.GetTempPath(), "p300-missing.pptx");
            Assert.Throws<PowerPointException>(() => SimplePresentationFileFactory.Create(new SimplePresentationFileOptions { FilePath = missing }, DesignTimeProcessManager.Instance));

            var text = Path.GetTempFileName();
            try
            {
                File.WriteAllText(text, "not a presentation");
                Assert.Throws<System.NotSupportedException>(() => SimplePresentationFileFactory.Create(new SimplePresentationFileOptions { FilePath = text }, DesignTimeProcessManager.Instance));
            }
            finally
            {
                File.Delete(text);
            }
        }
    }
}
