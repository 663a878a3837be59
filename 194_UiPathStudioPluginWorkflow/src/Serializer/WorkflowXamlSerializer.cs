/*
 * Converts ActivityBuilder objects to and from XAML text and reads and writes files only through
 * the injected IFileSystem. Saving passes the builder through a builder writer wrapped around the
 * ignorable-namespace XML writer. Loading wraps a XamlXmlReader in a builder reader and returns
 * null when the loaded root is not an ActivityBuilder.
 */
using System.Activities;
using System.Activities.XamlIntegration;
using System.IO;
using System.IO.Abstractions;
using System.Text;
using System.Xaml;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Serializer
{
    public class WorkflowXamlSerializer : IWorkflowXamlWriter, IWorkflowXamlReader
    {
        private readonly IFileSystem _fileSystem;

        public WorkflowXamlSerializer(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public string SaveAsString(ActivityBuilder activityBuilder)
        {
            // Clears ImplementationVersion so that it is not serialized; note that this changes
            // the caller's builder.
            activityBuilder.ImplementationVersion = null;
            var stringBuilder = new StringBuilder();
            // The using blocks dispose the builder writer first, flushing it into the XML and
            // string writers, so the StringBuilder is complete before ToString runs.
            using (var stringWriter = new StringWriter(stringBuilder))
            using (var xmlWriter = new IgnorableSapSadXamlXmlWriter(stringWriter, new XamlSchemaContext()))
            using (var writer = ActivityXamlServices.CreateBuilderWriter(xmlWriter))
            {
                XamlServices.Save(writer, activityBuilder);
            }
            return stringBuilder.ToString();
        }
        
        public void SaveToFile(string fileName, ActivityBuilder activityBuilder)
        {
            _fileSystem.File.WriteAllText(fileName, SaveAsString(activityBuilder));
        }

        public ActivityBuilder LoadFromFile(string file)
        {
            using (var stream = _fileSystem.File.OpenRead(file))
            {
                return CreateFromStream(stream);
            }
        }

        public ActivityBuilder LoadFromString(string content)
        {
            // The string is encoded as UTF-8 bytes so that it goes through the same stream-based
            // reader as a file.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                return CreateFromStream(stream);
            }
        }

        private static ActivityBuilder CreateFromStream(Stream stream)
        {
            using (var xmlReader = new XamlXmlReader(stream))
            {
                // The as cast returns null instead of throwing when the XAML root is not an
                // ActivityBuilder.
                return XamlServices.Load(ActivityXamlServices.CreateBuilderReader(xmlReader)) as ActivityBuilder;
            }
        }
    }
}
