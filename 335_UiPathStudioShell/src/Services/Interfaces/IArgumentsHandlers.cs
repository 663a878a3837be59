using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Shell.Services.Interfaces
{
    /// <summary>Reads the arguments of a studio address (its query) into T.</summary>
    public interface IParseArgumentsHandler<T>
    {
        T Arguments { get; set; }

        void ParseArgs(Uri argsUri);
    }

    /// <summary>Does what parsed arguments ask; gives an error message, or null when it went well.</summary>
    public interface IProcessArgumentsHandler<T>
    {
        Task<string> ProcessArgs(T arguments);
    }
}
