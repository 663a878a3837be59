using System.IO;
using UiPath.Studio.Activities.Api.Forms;

namespace UiPath.Studio.Forms.Contracts
{
    /// <summary>
    /// Reads and writes form files.
    /// </summary>
    public interface IFormFileSerializer
    {
        FormFileSchema DeserializeFromFile(string filePath);

        FormFileSchema Deserialize(string schema);

        /// <summary>Only the form's metadata, without reading the rest of the file.</summary>
        FormMetadata ReadMetadata(TextReader stream);

        FormMetadata ReadMetadata(string filePath);

        string Serialize(FormFileSchema schema);

        void SerializeToFile(FormFileSchema schema, string filePath);
    }
}
