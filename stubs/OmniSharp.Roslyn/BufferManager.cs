// Stand-in for the language server's buffer manager (OmniSharp.Roslyn, not served here).
using System.IO;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.Text;
using OmniSharp.Models;
using OmniSharp.Models.UpdateBuffer;

namespace OmniSharp.Roslyn
{
    /// <summary>
    /// Puts a request's buffer, or the file's text on disk when it asks for that, into the
    /// workspace's documents for the file.
    /// </summary>
    public class BufferManager
    {
        private readonly OmniSharpWorkspace _workspace;

        public BufferManager(OmniSharpWorkspace workspace)
        {
            _workspace = workspace;
        }

        /// <summary>
        /// isCreate tells that the file was just added; a file that no document holds is left
        /// alone either way.
        /// </summary>
        public async Task UpdateBufferAsync(Request request, bool isCreate = false)
        {
            var buffer = request is UpdateBufferRequest { FromDisk: true } && File.Exists(request.FileName)
                ? await ReadFileAsync(request.FileName)
                : request.Buffer;

            if (request.FileName == null || buffer == null)
            {
                return;
            }

            foreach (var documentId in _workspace.CurrentSolution.GetDocumentIdsWithFilePath(request.FileName))
            {
                _workspace.SetDocumentText(documentId, SourceText.From(buffer));
            }
        }

        // Read through a stream reader: .NET Framework has no File.ReadAllTextAsync.
        private static async Task<string> ReadFileAsync(string path)
        {
            using var reader = new StreamReader(path);
            return await reader.ReadToEndAsync();
        }
    }
}
