using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Persistance
{
    /// <summary>
    /// Picks how a file is changed on disk (a plain file, or one that source control or another owner manages);
    /// the shell hands it to the plug-ins.
    /// </summary>
    public interface IFileOperationsStrategyRepository
    {
        IFileOperationsStrategy GetStrategy(string path);
    }

    /// <summary>
    /// The file operations for the paths of one kind.
    /// </summary>
    public interface IFileOperationsStrategy
    {
        Task DeleteAsync(string path);
    }
}
