/*
 * Supplies qTest access and refresh tokens as SecureString once configured, and exposes the
 * configured server address as Domain.
 */
using System.Security;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Qtest.Api
{
    public interface IQtestAuthHandler
    {
        void SetClientConfiguration(QtestConfiguration config);
        string Domain { get; }

        Task<SecureString> GetRefreshToken();

        Task<SecureString> GetToken();

        Task<SecureString> RefreshToken();

        Task<SecureString> SignIn();
    }
}
