
using UiPath.Project;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Project;

public interface IReader
{
    bool CanRead(string path);

    Task<object> ReadAsync(string path);
}
