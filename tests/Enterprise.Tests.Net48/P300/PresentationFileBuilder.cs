using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Enterprise.Tests.P300
{
    /// <summary>
    /// Writes a small .pptx for the tests: one master with theme "Office Theme", layouts "Title Slide" and "Blank",
    /// and one slide (on "Title Slide") holding a shape "Title 1" with the text "Hello World".
    /// </summary>
    internal static class PresentationFileBuilder
    {
        public static string Create()
        {
            var path = Path.Combine(Path.GetTempPath(), "p300-" + System.Guid.NewGuid().ToString("N") + ".pptx");
            using (var document = PresentationDocument.Create(path, PresentationDocumentType.Presentation))
            {
                var presentationPart = document.AddPresentationPart();
                presentationPart.Presentation = new P.Presentation(
                    new P.SlideMasterIdList(),
                    new P.SlideIdList(),
                    new P.SlideSize { Cx = 9144000, Cy = 6858000 },
                    new P.NotesSize { Cx = 6858000, Cy = 9144000 });

                var masterPart = presentationPart.AddNewPart<SlideMasterPart>("rId1");
                var themePart = masterPart.AddNewPart<ThemePart>("rId5");
                themePart.Theme = new A.Theme(
                    new A.ThemeElements(
                        new A.ColorScheme { Name = "Office" },
                        new A.FontScheme(new A.MajorFont(new A.LatinFont { Typeface = "Calibri" }, new A.EastAsianFont { Typeface = "" }, new A.ComplexScriptFont { Typeface = "" }),
                                         new A.MinorFont(new A.LatinFont { Typeface = "Calibri" }, new A.EastAsianFont { Typeface = "" }, new A.ComplexScriptFont { Typeface = "" })) { Name = "Office" },
                        new A.FormatScheme { Name = "Office" })) { Name = "Office Theme" };
                presentationPart.AddPart(themePart, "rId5");

                var titleLayout = AddLayout(masterPart, "rId2", "Title Slide");
                AddLayout(masterPart, "rId3", "Blank");
                masterPart.SlideMaster = new P.SlideMaster(
                    new P.CommonSlideData(NewShapeTree()),
                    new P.ColorMap { Background1 = A.ColorSchemeIndexValues.Light1, Text1 = A.ColorSchemeIndexValues.Dark1, Background2 = A.ColorSchemeIndexValues.Light2, Text2 = A.ColorSchemeIndexValues.Dark2, Accent1 = A.ColorSchemeIndexValues.Accent1, Accent2 = A.ColorSchemeIndexValues.Accent2, Accent3 = A.ColorSchemeIndexValues.Accent3, Accent4 = A.ColorSchemeIndexValues.Accent4, Accent5 = A.ColorSchemeIndexValues.Accent5, Accent6 = A.ColorSchemeIndexValues.Accent6, Hyperlink = A.ColorSchemeIndexValues.Hyperlink, FollowedHyperlink = A.ColorSchemeIndexValues.FollowedHyperlink },
                    new P.SlideLayoutIdList(
                        new P.SlideLayoutId { Id = 2147483649U, RelationshipId = "rId2" },
                        new P.SlideLayoutId { Id = 2147483650U, RelationshipId = "rId3" }));
                presentationPart.Presentation.SlideMasterIdList.Append(new P.SlideMasterId { Id = 2147483648U, RelationshipId = "rId1" });

                var slidePart = presentationPart.AddNewPart<SlidePart>("rId4");
                var tree = NewShapeTree();
                tree.Append(new P.Shape(
                    new P.NonVisualShapeProperties(
                        new P.NonVisualDrawingProperties { Id = 2U, Name = "Title 1" },
                        new P.NonVisualShapeDrawingProperties(),
                        new P.ApplicationNonVisualDrawingProperties()),
                    new P.ShapeProperties(),
                    new P.TextBody(new A.BodyProperties(), new A.ListStyle(),
                        new A.Paragraph(new A.Run(new A.RunProperties { Language = "en-US" }, new A.Text("Hello World"))))));
                slidePart.Slide = new P.Slide(new P.CommonSlideData(tree));
                slidePart.AddPart(titleLayout);
                presentationPart.Presentation.SlideIdList.Append(new P.SlideId { Id = 256U, RelationshipId = "rId4" });
                presentationPart.Presentation.Save();
            }
            return path;
        }

        private static SlideLayoutPart AddLayout(SlideMasterPart masterPart, string id, string name)
        {
            var layoutPart = masterPart.AddNewPart<SlideLayoutPart>(id);
            layoutPart.SlideLayout = new P.SlideLayout(new P.CommonSlideData(NewShapeTree()) { Name = name });
            layoutPart.AddPart(masterPart);
            return layoutPart;
        }

        private static P.ShapeTree NewShapeTree() => new P.ShapeTree(
            new P.NonVisualGroupShapeProperties(
                new P.NonVisualDrawingProperties { Id = 1U, Name = "" },
                new P.NonVisualGroupShapeDrawingProperties(),
                new P.ApplicationNonVisualDrawingProperties()),
            new P.GroupShapeProperties(new A.TransformGroup()));
    }
}
