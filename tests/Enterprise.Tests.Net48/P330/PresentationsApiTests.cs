extern alias P341;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UiPath.CodedWorkflows;
using UiPath.Presentations.Activities.API;
using UiPath.Presentations.Activities.API.Models;
using Xunit;
using PresentationFileBuilder = Enterprise.Tests.P300.PresentationFileBuilder;

namespace Enterprise.Tests.P330
{
    // The operations call the activities' own code, which needs System.Activities (not in Mono): they
    // are followed through the code. The service that coded workflows get, and its registry, run here.
    public class PresentationsApiTests
    {
        [Fact]
        public void A_presentation_file_is_opened_as_a_document_and_closed_once_with_its_handle()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                var service = new PresentationsService(null);
                // Doubled separators are folded into one.
                var handle = service.UsePresentationDocument(path.Replace("/p300-", "//p300-"));
                var document = ((PresentationDocumentHandle)handle).Presentation;
                Assert.Equal(1, document.CountSlides());
                Assert.Equal("Hello World", document.GetSlideByPosition(1).GetTextFromShape("Title 1"));

                handle.Dispose();
                handle.Dispose();
                Assert.Throws<ObjectDisposedException>(() => document.CountSlides());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void PowerPoint_is_not_started_for_an_empty_path()
        {
            var service = new PresentationsService(null);

            var error = Assert.Throws<ArgumentException>(() => service.UsePowerPointPresentation(" "));
            Assert.Equal(string.Format(P341::UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.PresentationPathPathEmptyException, "UsePowerPointPresentation"), error.Message);
        }

        [Fact]
        public void The_package_exports_the_powerpoint_service_to_coded_workflows()
        {
            var attribute = typeof(IPresentationsService).Assembly.GetCustomAttribute<CodedWorkflowsServiceRegistryAttribute>();
            var registry = (ICodedWorkflowsServiceRegistry)Activator.CreateInstance(attribute.RegistryType, nonPublic: true);

            Assert.Equal(typeof(IPresentationsService), registry.AutoImportedTypes["powerpoint"]);
            Assert.Contains("UiPath.Presentations.Activities.API", registry.AutoImportedNamespaces);
        }
    }
}
