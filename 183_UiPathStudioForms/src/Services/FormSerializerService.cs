/*
 * Reads and writes form files as JSON through an injected file system. Whole-schema reads go to
 * the shared FormSerializer. Writes and metadata reads use Newtonsoft.Json directly with
 * FormIdJsonConverter, so ids are written and read the same way. Metadata can be read without
 * deserializing the rest of the file.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Text;

using Newtonsoft.Json;

using UiPath.Studio.Activities.Api.Forms;
using UiPath.Studio.Forms.Contracts;
using UiPath.Studio.Forms.Shared;

namespace UiPath.Studio.Forms.Services;

internal class FormSerializerService : IFormFileSerializer
{
    private readonly IFileSystem _fileSystem;

    public FormSerializerService(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public FormFileSchema DeserializeFromFile(string filePath)
    {
        return FormSerializer.DeserializeFromFile(_fileSystem, filePath);
    }

    public FormFileSchema Deserialize(string schema)
    {
        return FormSerializer.Deserialize(schema);
    }

    public FormMetadata ReadMetadata(TextReader stream)
    {
        return ReadMetadataFromStream(stream);
    }

    public FormMetadata ReadMetadata(string filePath)
    {
        // FileShare.Read lets other readers open the file meanwhile but blocks writers.
        using var stream = _fileSystem.FileStream.New(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var reader = new StreamReader(stream, Encoding.UTF8);
        return ReadMetadataFromStream(reader);
    }

    public string Serialize(FormFileSchema schema)
    {
        return SerializeToString(schema);
    }

    public void SerializeToFile(FormFileSchema schema, string filePath)
    {
        // A null or empty path fails before any serialization work.
        if (string.IsNullOrEmpty(filePath))
            throw new InvalidOperationException("save form: empty path");
        _fileSystem.File.WriteAllText(filePath, SerializeToString(schema), Encoding.UTF8);
    }

    public static FormMetadata ReadMetadataFromStream(TextReader stream)
    {
        using var reader = new JsonTextReader(stream);
        // Tokens are read until the reader sits on the top-level Metadata property name; a nested
        // property with that name has a longer path and does not match. Reaching the end of input
        // first returns null.
        while (reader.Path != "Metadata")
        {
            var isValid = reader.Read();
            if (!isValid)
                return null;
        }

        // Moves from the property name onto the start of its value, so Deserialize reads only that
        // object.
        reader.Read();
        var jsonSerializer = new JsonSerializer();
        jsonSerializer.Converters.Add(new FormIdJsonConverter());
        return jsonSerializer.Deserialize<FormMetadata>(reader);
    }

    public static string SerializeToString(FormFileSchema schema)
    {
        return JsonConvert.SerializeObject(schema, Formatting.Indented, new FormIdJsonConverter());
    }
}
