extern alias P341;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Moq;
using UiPath.Activities.Contracts;
using UiPath.Presentations;
using P341::UiPath.Presentations.Activities;
using P341::UiPath.Presentations.Activities.Services;
using UiPath.Presentations.PresentationFile;
using Xunit;
using PresentationFileBuilder = Enterprise.Tests.P300.PresentationFileBuilder;

namespace Enterprise.Tests.P341
{
    // System.Activities doesn't load under Mono: the activities' runs are followed through the code.
    // What they run on is tested here: the presentation handle that the scope hands its children, the
    // modifications that the format activities queue, the runtime log, and the property texts.
    public class PresentationActivitiesTests
    {
        private sealed class Factory : IPresentationFactory
        {
            private readonly IPresentation _presentation;

            public Factory(IPresentation presentation) => _presentation = presentation;

            public int Created { get; private set; }

            public PresentationArguments Arguments { get; } = new PresentationArguments { Path = "deck.pptx" };

            public IPresentation Create(bool onlyIfFileIsOpened, bool attachToAnyPresentation)
            {
                Created++;
                return _presentation;
            }
        }

        private static PresentationQuickHandle OpenHandle(Mock<IPresentation> presentation, out Factory factory)
        {
            factory = new Factory(presentation.Object);
            var handle = new PresentationQuickHandle();
            handle.InitializePresentation(factory);
            handle.OpenPresentation();
            return handle;
        }

        [Fact]
        public void The_scope_handle_opens_the_presentation_once_and_refuses_it_after_disposal()
        {
            var presentation = new Mock<IPresentation>();
            presentation.Setup(p => p.Hwnd).Returns(42);
            presentation.Setup(p => p.Pid).Returns(7);
            var handle = OpenHandle(presentation, out var factory);

            IPresentationQuickHandle child = handle;
            Assert.Same(presentation.Object, child.AsInternal().GetPresentation());
            Assert.Equal(1, factory.Created);

            var info = handle.GetInfo();
            Assert.Equal(42, info["hwnd"]);
            Assert.Equal(7, info["pid"]);
            Assert.Equal("Presentation: deck.pptx", info["info"]);

            handle.Dispose();
            presentation.Verify(p => p.Dispose(), Times.Once);
            Assert.Throws<ArgumentException>(() => child.AsInternal().GetPresentation());
        }

        [Fact]
        public void A_handle_with_no_presentation_set_up_is_refused()
        {
            var handle = new PresentationQuickHandle();

            var error = Assert.Throws<ArgumentException>(() => handle.OpenPresentation());
            Assert.Equal(P341::UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.PowerPoint_NotInitialized, error.Message);
        }

        [Fact]
        public void Slides_and_shapes_of_the_handle_read_through_the_open_presentation()
        {
            var operations = new Mock<ISlideOperations>();
            operations.Setup(o => o.GetText(2, "Title 1")).Returns("Hello");
            operations.Setup(o => o.GetLayout(2)).Returns("Title Slide");
            var presentation = new Mock<IPresentation>();
            presentation.Setup(p => p.NumberOfSlides).Returns(3);
            presentation.Setup(p => p.SlideOperations).Returns(operations.Object);
            presentation.Setup(p => p.ValidateSlideIndex(9)).Throws(new ArgumentException("slide 9"));
            var handle = OpenHandle(presentation, out _);

            Assert.Equal(3, handle.Slide.Count);
            Assert.Equal("Title Slide", handle.Slide[2].Layout);
            Assert.Equal("Hello", handle.Slide[2].Shape["Title 1"].Text);
            // A slide out of range is refused when it is picked, not when it is read.
            Assert.Throws<ArgumentException>(() => handle.Slide[9]);
        }

        [Fact]
        public void Format_slide_content_modifications_act_on_the_named_shape()
        {
            var content = new Mock<ISlideContentOperations>();
            var presentation = new Mock<IPresentation>();
            presentation.Setup(p => p.SlideContentOperations).Returns(content.Object);
            var descriptor = new FormatSlideContentDescriptor();
            descriptor.Modifications.Add(new ZIndexModificationModel(ZIndexChangeType.BringToFront));
            descriptor.Modifications.Add(new ZIndexModificationModel(ZIndexChangeType.SendToBack));
            descriptor.Modifications.Add(new FontSizeModificationModel(18));
            descriptor.Modifications.Add(new ChangeShapeNameModel("Chart"));

            descriptor.Modifications.ForEach(m => m.Apply(presentation.Object, 2, "Title 1"));

            content.Verify(c => c.BringToFront(2, "Title 1"), Times.Once);
            content.Verify(c => c.SendToBack(2, "Title 1"), Times.Once);
            content.Verify(c => c.ChangeFontSize(2, "Title 1", 18), Times.Once);
            content.Verify(c => c.ChangeShapeName(2, "Title 1", "Chart"), Times.Once);
        }

        [Fact]
        public void Presentation_file_modifications_change_the_shape_in_the_file()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using (var document = new PptOpenXmlDocument(path))
                {
                    // The font size is given in points and written in hundredths of a point.
                    new ShapeFontSizeModificationModel(20).Apply(document, 1, "Title 1");
                    new ShapeZOrderModificationModel(ZOrderChangeType.BringToFront).Apply(document, 1, "Title 1");
                    new ShapeChangeNameModel("Heading").Apply(document, 1, "Title 1");
                    document.SaveChages();
                }

                using (var document = new PptOpenXmlDocument(path))
                {
                    var slide = document.GetSlideByPosition(1);
                    Assert.True(slide.ElementExists("Heading"));
                    Assert.False(slide.ElementExists("Title 1"));
                    Assert.True(slide.ShapeHasSameFontSize("Heading", 2000));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void The_presentation_library_logs_to_the_robot_for_the_workflow_instance()
        {
            var runtime = new Mock<IWorkflowRuntime>();
            var instance = Guid.NewGuid();

            new RuntimeLoggingService(runtime.Object, instance).Log("Opened deck.pptx", TraceEventType.Warning);

            runtime.Verify(r => r.Log(It.Is<LogMessage>(m => m.Message == "Opened deck.pptx" && m.EventType == TraceEventType.Warning && !m.IsUserLog), instance), Times.Once);
        }

        [Fact]
        public void Only_variables_that_can_hold_a_presentation_take_the_scope_handle()
        {
            Assert.True(PowerPointTypesCompatibilityRules.IsTypeCompatibleWithPowerPoint(typeof(IPresentationQuickHandle)));
            Assert.True(PowerPointTypesCompatibilityRules.IsTypeCompatibleWithPowerPoint(typeof(IDisposable)));
            Assert.True(PowerPointTypesCompatibilityRules.IsTypeCompatibleWithPowerPoint(null));
            Assert.False(PowerPointTypesCompatibilityRules.IsTypeCompatibleWithPowerPoint(typeof(string)));
        }

        [Fact]
        public void Property_texts_come_from_the_activities_resources()
        {
            Assert.Equal(P341::UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.PowerPointApplicationScope_PresentationPathDisplayName, new LocalizedDisplayNameAttribute("PowerPointApplicationScope_PresentationPathDisplayName").DisplayName);
            Assert.Equal(P341::UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.Options, new LocalizedCategoryAttribute("Options").Category);
            Assert.Equal(P341::UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.DeleteSlide_DeletePositionDescription, new LocalizedDescriptionAttribute("DeleteSlide_DeletePositionDescription").Description);
            Assert.Equal("NoSuchKey", new LocalizedDisplayNameAttribute("NoSuchKey").DisplayName);
        }
    }
}
