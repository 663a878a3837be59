using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>Runs a command of the studio's shell (from a plug-in or the command line); the host hands it in.</summary>
    public interface IShellServiceProxy<in TCommand>
    {
        Task Execute(TCommand command);
    }

    /// <summary>The settings that the studio's parts share.</summary>
    public class SharedSettings
    {
        /// <summary>How long a project's publish may take.</summary>
        public System.TimeSpan PublishProjectTimeout { get; set; } = System.TimeSpan.FromMinutes(10);
    }
}
