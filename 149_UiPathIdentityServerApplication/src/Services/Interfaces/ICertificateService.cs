using System.Security.Cryptography.X509Certificates;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ICertificateService
    {
        X509Certificate2 GetCertificate(X509CertificateLocation certLocation);
    }
}
