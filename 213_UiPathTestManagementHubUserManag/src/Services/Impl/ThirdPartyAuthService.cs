/*
 * Issues signed access tokens that let the calling user's tenant be identified by a configured
 * third-party application, and lists those configured applications. The application list comes
 * from options once, at construction, and both public methods read it without changing it. Issuing
 * a token needs a user in the current operation context and an application with a matching id.
 * Only applications named "TaskCapture" get a token: a JWT signed with HMAC-SHA256 using the
 * application's key, carrying a role claim and the tenant key.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.UserManagement.Services.Impl;

public class ThirdPartyAuthService : IThirdPartyAuthService
{
    private readonly List<ThirdPartyApplicationConfiguration> _thirdPartyApplications;

    private readonly IMapper _mapper;
    private readonly ILogger<UserAuthService> _logger;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public ThirdPartyAuthService(IOptions<List<ThirdPartyApplicationConfiguration>> thirdPartyApplications, IMapper mapper,
        ILogger<UserAuthService> logger, IOperationContextAccessor operationContextAccessor)
    {
        // A null options value fails construction at once, so the methods never see a null list.
        _thirdPartyApplications = thirdPartyApplications.Value ?? throw new ArgumentNullException(nameof(thirdPartyApplications));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    public ApplicationTokenDto? ObtainApplictionToken(Guid applicationId)
    {
        var userId = _operationContextAccessor.OperationContext.UserContext?.UserId ?? Guid.Empty;
        // SingleOrDefault throws if two configured applications share an ApplicationId, and gives
        // null when none matches.
        var app = _thirdPartyApplications.SingleOrDefault(elem => elem.ApplicationId == applicationId);
        // A missing user context falls back to Guid.Empty, so anonymous callers and unknown
        // application ids both get null rather than an exception.
        if (userId == Guid.Empty || app == null)
        {
            _logger.LogInformation($"User with Id: {userId} tried to obtain an application for: {applicationId} but it's not valid.");
            return null;
        }

        // The name match is exact and case-sensitive; any other configured application falls to
        // the default branch and gets null.
        switch (app.ApplicationName)
        {
            case "TaskCapture":
                var tokenHandler = new JwtSecurityTokenHandler();
                // Anything that verifies these tokens must build the same key bytes from the
                // configured Key string.
                var key = Encoding.ASCII.GetBytes(app.Key);

                var tokenDescriptor = new SecurityTokenDescriptor
                {
                    Subject = new ClaimsIdentity(new List<Claim>
                    {
                        new Claim(ClaimTypes.Role, "TaskCapture"),
                        new Claim("tm.tid", _operationContextAccessor.OperationContext.TenantKey?.ToString())
                    }),
                    Expires = DateTime.UtcNow.AddDays(app.Duration),
                    SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(key),
                        SecurityAlgorithms.HmacSha256Signature)
                };

                var token = tokenHandler.CreateToken(tokenDescriptor);
                return new ApplicationTokenDto
                {
                    Id = Guid.NewGuid(),
                    Token = tokenHandler.WriteToken(token),
                    ApplicationName = app.ApplicationName
                };
            default:
                return null;
        }

    }

    public IEnumerable<ApplicationDto> GetApplications()
    {
        _logger.LogDebug($"User with Id: {_operationContextAccessor.OperationContext.UserContext?.UserId} getting list of third party applications.");

        // Every configured application is returned, whatever the caller's identity.
        var list = _thirdPartyApplications;
        return _mapper.Map<List<ApplicationDto>>(list);
    }
}
