using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Project.ProjectData.Metadata;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project;

/// <summary>
/// Reads and writes the file entries of a template's file info collection: an entry that carries a
/// test case id is a test case's (with its editing state and data variation file), any other is a plain
/// file's.
/// </summary>
public class ProjectFileInfoConverter : JsonConverter
{
    private const string TestCaseIdPropertyName = nameof(TestCaseFileInfo.TestCaseId);

    public override bool CanConvert(Type objectType) => typeof(ProjectFileInfo).IsAssignableFrom(objectType);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var entry = JObject.Load(reader);
        var isTestCase = entry.Property(TestCaseIdPropertyName, StringComparison.OrdinalIgnoreCase) != null;
        var fileInfo = isTestCase ? new TestCaseFileInfo() : new ProjectFileInfo();
        using (var entryReader = entry.CreateReader())
        {
            serializer.Populate(entryReader, fileInfo);
        }

        return fileInfo;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        // Written through a JObject of its own type, so this converter is not entered again.
        JObject.FromObject(value, serializer).WriteTo(writer);
    }
}
