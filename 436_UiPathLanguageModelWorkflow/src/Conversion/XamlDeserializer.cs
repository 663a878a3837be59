/*
 * Loads workflow XAML into an ActivityBuilder, either from a file opened through the injected
 * IFileSystem or from an in-memory string. Both entry points pass their stream to
 * CreateFromStream, and each stream is disposed once loading returns.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.ViewState;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Reflection;
using System.Text;
using System.Xaml;
using UiPath.LanguageModel.Workflow.Interfaces;

namespace UiPath.LanguageModel.Workflow.Conversion;

public sealed class XamlDeserializer : IXamlDeserializer
{
    private readonly IFileSystem _fileSystem;

    public XamlDeserializer(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
        IList<Type> primaryReferencedTypes = new[] { typeof(Activity), typeof(WorkflowViewState) };
        IList<Type> xamlServices = new[] { typeof(EditingContext) };
    }

    public ActivityBuilder LoadFromFile(string filePath)
    {
        using Stream stream = _fileSystem.File.OpenRead(filePath);
        return CreateFromStream(stream);
    }

    public ActivityBuilder LoadFromString(string content)
    {
        // The string is encoded as UTF-8 bytes so it can be read through the same stream path as a
        // file.
        using var ms = new MemoryStream(Encoding.UTF8.GetBytes(content));
        return CreateFromStream(ms);
    }

    public IXamlDeserializer WithAssemblyList(IEnumerable<Assembly> assemblies)
    {
        throw new NotSupportedException();
    }

    private ActivityBuilder CreateFromStream(Stream stream)
    {
        using var xamlXmlReader = new XamlXmlReader(stream);
        // The builder reader makes XamlServices.Load return an ActivityBuilder, an editable
        // workflow definition, which the cast below relies on.
        using var activityXamlServicesReader = ActivityXamlServices.CreateBuilderReader(xamlXmlReader);
        return (ActivityBuilder)XamlServices.Load(activityXamlServicesReader);
    }
}
