using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.ActivitiesGenerator
{
    /// <summary>
    /// Writes a generated web-service assembly to the given path.
    /// </summary>
    public interface IDllWriter
    {
        Task WriteAssembly(string path);
    }
}
