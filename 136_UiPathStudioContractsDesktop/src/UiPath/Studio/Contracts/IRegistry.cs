#if NETFRAMEWORK
using Microsoft.Win32;

namespace UiPath.Studio.Contracts
{
    /// <summary>The Windows registry's hives, handed to the services that read them (the studio implements it).</summary>
    public interface IRegistry
    {
        RegistryKey ClassesRoot { get; }
    }
}
#endif
