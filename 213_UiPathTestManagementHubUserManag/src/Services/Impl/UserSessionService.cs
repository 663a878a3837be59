/*
 * Stores user sign-in sessions, encrypting the identity, access and refresh tokens with the data
 * protection service before they are saved and decrypting them when a session is read.
 * CreateOrUpdateSession reuses the row that matches both the user and the session id. If none
 * matches, it removes the user's rows that have no session id and inserts a new row, all in one
 * transaction. StoreTokens later adds the tokens and the access token's expiry to a session found
 * by its id. Expired rows are deleted in batches by a raw SQL statement rather than through the
 * entity context.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Repository;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Domain;
using UiPath.TestManagementHub.UserManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.SqlServer;

namespace UiPath.TestManagementHub.UserManagement.Services.Impl;

public sealed class UserSessionService : BaseEntityWithIdService<UserManagementDbContext, UserSessionEntity, UserSessionDto>, IUserSessionService
{
    private static readonly string _qDeleteExpiredSessions = @"WITH tce AS (
                SELECT TOP(@batchSize) [Id]
                FROM [tmusr].[UserSessions] WITH(READPAST)
                WHERE [Updated] <= @expirationTime
                ORDER BY [Id]
                )
                DELETE FROM tce;";

    private readonly IDataProtectionService _dataProtectionService;
    private readonly ISqlCommandExecutor _sqlCommandExecutor;
    /// <summary>
    /// Passed to the shared batch delete helper as deleteMaximumSkippedCounter; the helper decides
    /// how it is used.
    /// </summary>
    private const int _maximumSkippedCounter = 10;
    
    public UserSessionService(
        IDbContextProvider<UserManagementDbContext> dbContextProvider,
        IServiceUtilities<UserSessionService> serviceUtilities,
        IDataProtectionService dataProtectionService,
        ISqlCommandExecutor sqlCommandExecutor
        ) : base(dbContextProvider, serviceUtilities)
    {
        _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
        _sqlCommandExecutor = sqlCommandExecutor ?? throw new ArgumentNullException(nameof(sqlCommandExecutor));
    }

    protected override Task OnBeforeCreate(UserSessionEntity entity, ICommand command)
    {
        // Both timestamps get one shared value, so a new row starts with Created equal to Updated,
        // and expiry is measured from creation.
        entity.Created = entity.Updated = DateTime.UtcNow;
        return base.OnBeforeCreate(entity, command);
    }
    
    protected override Task OnBeforeUpdate(UserSessionEntity entity, ICommand command)
    {
        // Each update refreshes Updated, which moves the session past the next expiry cutoff.
        entity.Updated = DateTime.UtcNow;
        return base.OnBeforeUpdate(entity, command);
    }

    public async Task<Guid> CreateOrUpdateSession(CreateUserSession cmd)
    {
        // The id token is protected before either branch, so both the update path and the insert
        // path store the protected form. GetById reverses this.
        cmd.IdToken = await _dataProtectionService.ProtectAsync(cmd.IdToken);

        if (!string.IsNullOrWhiteSpace(cmd.SessionId))
        {
            var sessionId = await GetQueryable()
                .Where(s => s.UserId == cmd.UserId && s.Sid == cmd.SessionId)
                .Select(s => s.Id)
                .FirstOrDefaultAsync();

            // FirstOrDefaultAsync returns an empty Guid when no row matches, and that case falls
            // through to creating a new session.
            if (sessionId != default)
            {
                // update last usage
                var updCmd = _mapper.Map<UpdateIdToken>(cmd);
                updCmd.Id = sessionId;
                await UpdateEntityAsync(updCmd, sessionId);
                return sessionId;
            }
        }

        // we don't have a valid session; create new one
        // cleanup old sessions without auth token sid
        using var uow = CreateTransactionUow();
        // Rows without a Sid can never be matched by the lookup above. They are removed here, and
        // the removal commits together with the insert.
        var userSessions = await GetQueryable()
            .Where(s => s.UserId == cmd.UserId && s.Sid == null)
            .ToListAsync();

        GetDbContext()
            .Set<UserSessionEntity>()
            .RemoveRange(userSessions);
            
        var session = await CreateEntityAsync(cmd);
        await uow.CompleteAsync();

        return session.Id;
    }

    public async Task StoreTokens(UpdateSessionTokens cmd)
    {
        using var uow = CreateTransactionUow();
        
        // throwNotFound makes an unknown id fail here instead of returning null.
        var session = await FindEntityByIdAsync(cmd.Id, throwNotFound: true);

        session.AccessToken = await _dataProtectionService.ProtectAsync(cmd.AccessToken);
        session.RefreshToken = await _dataProtectionService.ProtectAsync(cmd.RefreshToken);

        // The expiry is read from the plain token. ReadJwtToken only parses the token and checks
        // no signature. If the token cannot be parsed, a warning is logged and the protected
        // tokens are still saved, while AccessTokenValidTo keeps its earlier value.
        if (!string.IsNullOrWhiteSpace(cmd.AccessToken))
        {
            // decode JWT access token
            try
            {
                var handler = new JwtSecurityTokenHandler();
                var jwt = handler.ReadJwtToken(cmd.AccessToken);
                session.AccessTokenValidTo = jwt.ValidTo;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Cannot decode access token");
            }
        }
        
        await uow.CompleteAsync();
    }

    public async Task<UserSessionDto?> GetById(Guid sessionId, bool throwNotFound = true)
    {
        var session = await GetEntityAsDtoByIdAsync(sessionId, throwNotFound);
        // When throwNotFound is false, a missing session returns null before any unprotect call.
        if(session is null) return null;
        session.IdToken = await _dataProtectionService.UnprotectAsync(session.IdToken);
        session.AccessToken = await _dataProtectionService.UnprotectAsync(session.AccessToken);
        session.RefreshToken = await _dataProtectionService.UnprotectAsync(session.RefreshToken);
        return session;
    }

    public Task DeleteById(Guid sessionId) => DeleteEntityAsync(null, sessionId);

    public ValueTask<(int, int)> DeleteExpiredSessions(DateTime expiration, int batchSize, CancellationToken ct)
    {
        // The cutoff is bound to @expirationTime and batchSize fills the query's TOP. The trace
        // lambda wraps each batch's delete count in an object that is handed to the helper.
        return ReadUncommitedPreferredDataService.DeleteEntitiesAsync(
            _sqlCommandExecutor,
            _qDeleteExpiredSessions,
            batchSize,
            ("expirationTime", expiration),
            trace: batchDeleteCount => new {batchDeleteCount},
            deleteMaximumSkippedCounter: _maximumSkippedCounter,
            ct
        );
    }
}
