/*
 * Adapts an in-memory GenerationResult to the IDllWriter contract so the file-system service can
 * write the generated assembly to a path it chooses.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator;

namespace UiPath.Studio.WebServiceRepair.Services
{
    public sealed class InProcDllWriter : IDllWriter
    {
        private readonly GenerationResult _generationResult;
        
        public InProcDllWriter(GenerationResult generationResult)
        {
            _generationResult = generationResult;
        }

        /// <summary>
        /// The body has no await, so WriteDll runs synchronously and any exception it throws is
        /// returned through the task.
        /// </summary>
        public async Task WriteAssembly(string path)
        {
            _generationResult.WriteDll(path);
        }
    }
}
