/*
 * Keeps the parsed JSON object a settings type was built from; only the constructor sets it.
 */
using Newtonsoft.Json.Linq;

namespace UiPath.TestManager.Provisioner.Cli.DTOs;

public abstract class AppSettingsBase
{
    public JObject OriginalData { get; private set; }

    protected AppSettingsBase(JObject originalData)
    {
        OriginalData = originalData;
    }
}
