namespace UiPath.Studio.CodedWorkflows.Shared.Models.Services.Interfaces
{
    /// <summary>The code generators of the project (its services, connections ...) that the code analyzer's workspace is created with.</summary>
    public interface ICodeGeneratorServiceRepository
    {
    }
}
