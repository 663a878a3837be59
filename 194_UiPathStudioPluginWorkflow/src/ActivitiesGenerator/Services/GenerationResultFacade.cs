/*
 * Wraps a generation result so callers can read its status and write the generated assembly
 * through the IDllWriter contract. WriteAssembly delegates to WriteDll and returns no result of
 * its own.
 */
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Generator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesGenerator.Services
{
    public class GenerationResultFacade : MarshalByRefServiceBase, IDllWriter
    {
        private readonly GenerationResult _generationResult;

        public GenerationResultFacade(GenerationResult generationResult)
        {
            _generationResult = generationResult;
        }

        public GenerationStatus Status => _generationResult.Status;

        public Task WriteAssembly(string path)
        {
            // The write runs synchronously on the caller's thread, so the returned task is already
            // complete and any exception from WriteDll is thrown directly to the caller.
            _generationResult.WriteDll(path);
            return Task.CompletedTask;
        }
    }
}
