using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.DataProtection.Interfaces
{
    /// <summary>
    /// Protects and unprotects text with the key that an identifier names (the host registers it).
    /// </summary>
    public interface IDataProtector
    {
        Task<string> ProtectAsync(string plainText, string keyIdentifier);

        Task<string> UnprotectAsync(string protectedText, string keyIdentifier);
    }
}
